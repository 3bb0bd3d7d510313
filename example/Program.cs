// The start: the host's part (loader, UiKit, game) in one match.
using DiceKingdoms.Game;
using DiceKingdoms.Interface;
using MelsaNex.ModCore;
using MelsaNex.UiKit;
using MelsaNex.UiKit.Custom;
using MelsaNex.Upkeep;
using static DiceKingdoms.Game.Building;
using static MelsaNex.ModCore.ModCore;

new Plugin().Load();
// Ready comes after Load, so scopes created while loading are made ready and run their waiting
// callbacks.
UiKit.Ready();

Island NewIsland(int food, int gold) =>
    new() { Food = food, Gold = gold, Cells = { new(House), new(House), new(GuardTower), new(Lighthouse), new(Cathedral), new(Cathedral) } };

// Local is set before Start because Start only fills Players.All, and choices are stored under the
// local player's id.
var me = Players.Local = new MatchPlayer(1, false, NewIsland(4, 3));
Match.Start(me, new MatchPlayer(2, true, NewIsland(2, 2)));
Match.Enter(1, MatchPhase.Build);
new BuildInterface(new BuildData(me.Island), 1).OnEnable();

var ui = UiKit.Scopes[Plugin.Guid];
ui.Native.TopBar.Buttons[0].Click();
var window = ui.Custom.Open[0];
Console.WriteLine(window);
window.Body.Items.OfType<UiButton>().First().Click();
window.Body.Items.OfType<UiToggle>().Last().Set(true);
Console.WriteLine(window);

for (var turn = 1; turn <= 2; turn++)
{
    Match.Enter(turn, MatchPhase.Harvest);
    // Harvest is hooked, so upkeep is taken here, and unserved cells stop shooting and lose their
    // fish bonus in the line printed below.
    foreach (var p in Players.All) p.Island.Harvest();
    Match.Enter(turn, MatchPhase.Combat);
    foreach (var (p, i) in Players.All.Select(p => (p.Id, p.Island)))
        Console.WriteLine($"turn {turn}, player {p}: food {i.Food}, gold {i.Gold}, shots {i.Cells.Count(c => c.Shoots())}, fish bonus {i.Cells.Sum(c => c.FishBonus())}");
    // Printing after each harvest shows the window's status line following the upkeep.
    Console.WriteLine(window);
    Match.Enter(turn + 1, MatchPhase.Build);
}
Match.End();
