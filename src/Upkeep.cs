/*
 * Takes harvest upkeep from every island in a running match and switches off the guard towers and
 * lighthouses it could not serve. Island.Harvest is hooked at both ends, so Serve runs twice per
 * harvest, and the player's choices for that turn decide which of the two calls does the work. The
 * cells left unserved are kept per island until that island's next harvest or the next match
 * start, and the hooked Shoots and FishBonus read them.
 */
using DiceKingdoms.Game;
using MelsaNex.ModCore.Tools;

namespace MelsaNex.Upkeep;

/// <summary>At each harvest guard towers eat food and lighthouses cost gold, or stay unserved until the next.</summary>
internal static class Upkeep
{
    internal const int TowerFood = 1, LighthouseCost = 2, OfferGold = 5;

    /// <summary>The unfed towers and unpaid lighthouses of each island's last harvest in this match.</summary>
    private static readonly Dictionary<Island, HashSet<Cell>> Unserved = new();

    /// <summary>
    /// Every hook checks this, so with the plugin off or no match running the game's own results
    /// stand, even while Unserved still holds cells.
    /// </summary>
    internal static bool On => Plugin.On && ModCore.ModCore.Match.Running;

    internal static void Install(Patcher patcher)
    {
        // Harmony runs TowersFirst before Harvest and HousesFirst after it; both return void, so
        // neither can skip the harvest.
        patcher.Patch(typeof(Island), nameof(Island.Harvest), typeof(Upkeep), nameof(TowersFirst), nameof(HousesFirst));
        patcher.Patch(typeof(Cell), nameof(Cell.Shoots), typeof(Upkeep), nameof(Shoots));
        patcher.Patch(typeof(Cell), nameof(Cell.FishBonus), typeof(Upkeep), nameof(FishBonus));
        // Clearing on Started keeps cells from an earlier match from staying switched off.
        ModCore.ModCore.Match.Started += Unserved.Clear;
    }

    private static void TowersFirst(Island __instance) => Serve(__instance, true);
    private static void HousesFirst(Island __instance) => Serve(__instance, false);

    private static void Serve(Island island, bool towersFirst)
    {
        try
        {
            if (!On) return;
            var flags = Choices.Of(ModCore.ModCore.Players.All.FirstOrDefault(p => p.Island == island), ModCore.ModCore.Match.Turn);
            // The third flag says whether the towers are served before the houses eat or after.
            if ((flags[2] == '1') != towersFirst) return;
            // The set is replaced rather than merged, so a cell served in this harvest works again
            // even if it went unserved last time.
            var unserved = Unserved[island] = new HashSet<Cell>();
            foreach (var cell in island.Cells)
            {
                if (cell.Building == Building.GuardTower)
                {
                    // Cells are served in list order while stock lasts: with Food 1 and two
                    // towers, the first is fed (Food 0) and the second stays unserved. A choice
                    // not to pay leaves every tower unserved and costs nothing.
                    if (flags[0] == '1' && island.Food >= TowerFood) island.Food -= TowerFood;
                    else unserved.Add(cell);
                }
                else if (cell.Building == Building.Lighthouse)
                {
                    if (flags[1] == '1' && island.Gold >= LighthouseCost) island.Gold -= LighthouseCost;
                    else unserved.Add(cell);
                }
            }
        }
        catch (Exception e) { Plugin.Once("harvest", "upkeep at the harvest: " + e.Message); }
    }

    private static bool Shoots(Cell __instance, ref bool __result)
    {
        // A Harmony prefix that returns false skips the original and hands back __result; served
        // cells fall through to the game's method.
        if (!IsUnserved(__instance)) return true;
        __result = false;
        return false;
    }

    private static bool FishBonus(Cell __instance, ref int __result)
    {
        if (!IsUnserved(__instance)) return true;
        __result = 0;
        return false;
    }

    private static bool IsUnserved(Cell cell)
    {
        try { return On && Unserved.Values.Any(cells => cells.Contains(cell)); }
        catch (Exception e) { Plugin.Once("cell", "upkeep of a cell: " + e.Message); return false; }
    }

    internal static List<Cell> Cathedrals(Island? island) =>
        island?.Cells.Where(c => c.Building == Building.Cathedral).ToList() ?? new List<Cell>();

    /// <summary>
    /// Only a Planned of exactly 0 counts; an unplanned cell has null.
    /// </summary>
    internal static int OfferedForNextHarvest(Island? island) => Cathedrals(island).Count(c => c.Planned == 0);

    /// <summary>Paying is false before the island's first harvest in this match.</summary>
    internal static (int towers, int lighthouses, bool paying) Unpaid(Island? island) =>
        island != null && Unserved.TryGetValue(island, out var cells)
            ? (cells.Count(c => c.Building == Building.GuardTower), cells.Count(c => c.Building == Building.Lighthouse), true)
            : (0, 0, false);
}
