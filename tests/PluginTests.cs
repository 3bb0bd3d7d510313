/*
 * Drives the plugin through whole matches on the game's classes and checks its button, window,
 * stored choices, harvest upkeep and cathedral offer. All state is static, in ModCore, UiKit, the
 * config and the console, so tests run one at a time. Each test begins with Start, which resets
 * the switch, the choices and the window and then starts a fresh match.
 */
using DiceKingdoms.Game;
using DiceKingdoms.Interface;
using MelsaNex.ModCore;
using MelsaNex.UiKit;
using MelsaNex.UiKit.Custom;
using MelsaNex.Upkeep;
using Xunit;
using static DiceKingdoms.Game.Building;
using static MelsaNex.ModCore.ModCore;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    static readonly StringWriter Log = new();
    static readonly Plugin P = new();

    static PluginTests()
    {
        // Output is captured before Load, so its patch summary and later log lines can be asserted
        // on.
        Console.SetOut(Log);
        P.Load();
        UiKit.Ready();
    }

    static UiScope Ui => UiKit.Scopes[Plugin.Guid];
    static MelsaNex.UiKit.Native.TopBarButtonHandle Button => Ui.Native.TopBar.Buttons[0];
    static UiWindow? Window => Ui.Custom.Open.FirstOrDefault();
    static List<object> Items => Window!.Body.Items;
    static string Status => Items[^1].ToString()!;
    /// <summary>
    /// Bind returns the entry already bound under General/Enabled, so this flips the plugin's own
    /// switch and fires its SettingChanged.
    /// </summary>
    static void Switch(bool on) => P.Config.Bind("General", "Enabled", true, "").Value = on;

    static Island Start(Island mine, bool towersFirst = false)
    {
        Switch(true);
        // A window left open by an earlier test is closed, so Window finds only this test's.
        Window?.Close();
        Choices.PayTowers.Value = Choices.PayLighthouses.Value = true;
        Choices.TowersFirst.Value = towersFirst;
        var theirs = new Island { Food = 1, Gold = 2, Cells = { new(House), new(GuardTower), new(Lighthouse) } };
        Match.Start(Players.Local = new MatchPlayer(1, false, mine), new MatchPlayer(2, true, theirs));
        return mine;
    }

    static void Harvest(int turn)
    {
        Match.Enter(turn, MatchPhase.Harvest);
        foreach (var player in Players.All) player.Island.Harvest();
        Match.Enter(turn, MatchPhase.Combat);
    }

    [Fact]
    public void LoadPatchesAndShowsTheButtonInAMatch()
    {
        Assert.Contains("patches: 5 applied, 0 failed", Log.ToString());
        Start(new Island());
        Assert.True(Button.Visible);
    }

    [Fact]
    public void SwitchingOffHidesTheButtonAndClosesTheWindow()
    {
        Start(new Island());
        Button.Click();
        Switch(false);
        Assert.False(Button.Visible);
        Assert.Null(Window);
    }

    [Fact]
    public void ButtonTogglesTheWindowAndALanguageChangeReopensIt()
    {
        Start(new Island());
        Button.Click();
        var first = Window!;
        Button.SetTooltip("");
        Texts.ChangeLanguage("de");
        Assert.Equal(Tx.T("panel.tooltip"), Button.Tooltip);
        Assert.NotSame(first, Window);
        Button.Click();
        Assert.Null(Window);
    }

    [Fact]
    public void AChoiceAppliesFromTheNextTurn()
    {
        Start(new Island());
        Match.Enter(4, MatchPhase.Build);
        Button.Click();
        Items.OfType<UiToggle>().First().Set(false);
        // The asserts show the choice stored under the local player's id taking effect from turn 5
        // while turn 4 keeps 110. The other player has nothing stored and reads 110. A stored
        // value whose flags are not three long makes turn 5 read 110.
        Assert.Equal("5|010|110", Lobby.PlayerValues.Get(1, "upkeep.c"));
        Assert.Equal(("110", "010", "110"), (Choices.Of(Players.Local, 4), Choices.Of(Players.Local, 5), Choices.Of(Players.All[1], 5)));
        Lobby.PlayerValues.Set("upkeep.c", "5|01|110");
        Assert.Equal("110", Choices.Of(Players.Local, 5));
    }

    [Fact]
    public void HarvestServesTowersAndLighthousesByTheChoices()
    {
        var mine = Start(new Island { Food = 1, Gold = 1, Cells = { new(House), new(GuardTower), new(Lighthouse) } }, true);
        var theirs = Players.All[1].Island;
        Harvest(1);
        // Mine serves towers first, so the tower eats the only food, the house gets none, and Gold
        // 1 cannot pay the lighthouse. Theirs serves after, so the house eats the food, the tower
        // goes hungry and the lighthouse takes both gold.
        Assert.Equal((0, 1, 0, 0), (mine.Food, mine.Gold, theirs.Food, theirs.Gold));
        Assert.Equal((true, false, false), (mine.Cells[1].Shoots(), theirs.Cells[1].Shoots(), mine.Cells[2].Shoots()));
        Assert.Equal((0, 1), (mine.Cells[2].FishBonus(), theirs.Cells[2].FishBonus()));
        // With the plugin off, nothing is served, and the lighthouse still held as unserved shoots
        // again.
        Switch(false);
        mine.Food = 2;
        mine.Harvest();
        Assert.Equal((1, true), (mine.Food, mine.Cells[2].Shoots()));
    }

    [Fact]
    public void StatusLineFollowsTheHarvests()
    {
        Start(new Island { Food = 1, Gold = 2, Cells = { new(GuardTower), new(Lighthouse) } });
        Button.Click();
        Assert.Equal(Tx.T("panel.fromNextTurn"), Status);
        // The first harvest pays from Food 1 and Gold 2. The second finds nothing left, so one
        // tower and one lighthouse go unpaid.
        Harvest(1);
        Assert.Equal(Tx.T("panel.allPaid"), Status);
        Harvest(2);
        Assert.Equal(Tx.T("panel.unpaid", 1, 1), Status);
    }

    [Fact]
    public void OfferPlansEachCathedralOnceInTheBuildPhase()
    {
        var mine = Start(new Island { Cells = { new(Cathedral), new(Cathedral) } });
        Button.Click();
        var offer = Items.OfType<UiButton>().Single();
        var shown = new BuildInterface(new BuildData(mine), 1);
        Match.Enter(1, MatchPhase.Build);
        // The offer is inactive in Build before a build interface for the island is enabled, and
        // inactive in Combat. Disabling a different interface (pointer 2) does not stop the click
        // on turn 2.
        Assert.False(offer.Active);
        shown.OnEnable();
        new BuildInterface(new BuildData(mine), 2).OnDisable();
        Match.Enter(1, MatchPhase.Combat);
        Assert.False(offer.Active);
        Match.Enter(2, MatchPhase.Build);
        offer.Click();
        Assert.Contains("offering: 2 Cathedral(s)", Log.ToString());
        Assert.All(mine.Cells, c => Assert.Equal(0, c.Planned));
        // Both cathedrals now have Planned 0, which OfferedForNextHarvest counts, and the button
        // is inactive after one use.
        Assert.Equal((Tx.T("panel.offered", 2, 2), false), (Items[5].ToString(), offer.Active));
        shown.OnDisable();
    }
}
