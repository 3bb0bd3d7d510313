using BepInEx.Configuration;
using MelsaNex.ModCore;

namespace MelsaNex.Upkeep;

/// <summary>
/// Paying the towers and lighthouses is a decision of the next turn, taken during this turn.
/// Every player publishes his own flags in a per player value.
/// The value stores "<effective from>|<flags>|<flags before>" - the old flags stay effective during
/// that turn, even when the player changes his mind right away.
/// </summary>
internal static class Choices
{
    private const string ChoiceKey = "upkeep.c";
    /// <summary>
    /// Three flags in the order of OwnFlags: pay towers, pay lighthouses, towers eat first. "110"
    /// pays both and lets the houses eat first.
    /// </summary>
    internal const string Default = "110";

    internal static ConfigEntry<bool> PayTowers = null!, PayLighthouses = null!, TowersFirst = null!;

    internal static void Bind(ConfigFile config)
    {
        PayTowers = config.Bind("Choices", "PayGuardTowers", true, "Feed the guard towers (unfed towers do not shoot in this turn's combat).");
        PayLighthouses = config.Bind("Choices", "PayLighthouses", true, "Pay the lighthouses (unpaid ones do not shoot and give no fish bonus).");
        TowersFirst = config.Bind("Choices", "GuardTowersEatFirst", false, "When food is short, the guard towers eat before the houses.");

        ModCore.ModCore.Match.Started += () => Publish(matchStart: true);
        // Changes outside a match are not published here; the match start publishes the current
        // flags.
        foreach (var entry in new[] { PayTowers, PayLighthouses, TowersFirst })
            entry.SettingChanged += (_, _) => { if (ModCore.ModCore.Match.Running) Publish(); };
    }

    internal static string OwnFlags => Flag(PayTowers) + Flag(PayLighthouses) + Flag(TowersFirst);
    private static string Flag(ConfigEntry<bool> entry) => entry.Value ? "1" : "0";

    /// <summary>The mode goes with this turn's eating, the new flags become valid for the next one.</summary>
    internal static void Publish(bool matchStart = false)
    {
        var turn = ModCore.ModCore.Match.Turn;
        // At a match start the first round runs with the own flags of the menu,
        // every later change waits for a turn.
        var before = matchStart ? OwnFlags : Effective(ModCore.ModCore.Lobby.PlayerValues.Get(LocalId, ChoiceKey), turn);
        // Example: a change in turn 4 stores "5|011|110", so turn 4 still runs on 110 and turn 5
        // on 011. From 0 makes the new flags apply at once.
        var from = matchStart ? 0 : turn + 1;
        ModCore.ModCore.Lobby.PlayerValues.Set(ChoiceKey, from + "|" + OwnFlags + "|" + before);
    }

    /// <summary>The flags this player uses in the given turn. Before his first publish the default rules.</summary>
    internal static string Of(MatchPlayer? player, int turn)
    {
        // AI players and a missing player always use the default flags.
        if (player == null || player.IsAI) return Default;
        return Effective(ModCore.ModCore.Lobby.PlayerValues.Get(player.Id, ChoiceKey), turn);
    }

    private static string Effective(string value, int turn)
    {
        if (string.IsNullOrEmpty(value)) return Default;
        var parts = value.Split('|');
        // Any malformed value falls back to the default instead of throwing.
        if (parts.Length != 3 || !int.TryParse(parts[0], out var from)
            || parts[1].Length != 3 || parts[2].Length != 3) return Default;
        return turn < from ? parts[2] : parts[1];
    }

    private static ulong LocalId => ModCore.ModCore.Players.Local?.Id ?? 0;
}
