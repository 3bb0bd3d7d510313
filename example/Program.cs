// The start: plays the host's part (the loader, UiKit and the game) in one match of two players.
using DiceKingdoms.Game;
using DiceKingdoms.Interface;
using MelsaNex.ModCore;
using MelsaNex.UiKit.Custom;
using MelsaNex.Upkeep;
using static MelsaNex.ModCore.ModCore;

new Plugin().Load();
MelsaNex.UiKit.UiKit.Ready();

Island NewIsland(int food, int gold)
{
    var island = new Island { Food = food, Gold = gold };
    Building[] buildings = [Building.House, Building.House, Building.GuardTower, Building.Lighthouse, Building.Cathedral, Building.Cathedral];
    island.Cells.AddRange(buildings.Select(b => new Cell(b)));
    return island;
}

var me = Players.Local = new MatchPlayer(1, false, NewIsland(4, 3));
Match.Start(me, new MatchPlayer(2, true, NewIsland(2, 2)));
Match.Enter(1, MatchPhase.Build);
new BuildInterface(new BuildData(me.Island), 1).OnEnable();

var ui = MelsaNex.UiKit.UiKit.Scopes[Plugin.Guid];
ui.Native.TopBar.Buttons[0].Click();
var window = ui.Custom.Open[0];
Console.WriteLine(window);
window.Body.Items.OfType<UiButton>().First().Click();
window.Body.Items.OfType<UiToggle>().Last().Set(true);
Console.WriteLine(window);

for (var turn = 1; turn <= 2; turn++)
{
    Match.Enter(turn, MatchPhase.Harvest);
    foreach (var player in Players.All) player.Island.Harvest();
    Match.Enter(turn, MatchPhase.Combat);
    foreach (var player in Players.All)
    {
        var cells = player.Island.Cells;
        Console.WriteLine($"turn {turn}, player {player.Id}: food {player.Island.Food}, gold {player.Island.Gold}, " +
                          $"shots {cells.Count(c => c.Shoots())}, fish bonus {cells.Sum(c => c.FishBonus())}");
    }
    Console.WriteLine(window);
    Match.Enter(turn + 1, MatchPhase.Build);
}
Match.End();
