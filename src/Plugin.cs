/*
 * Serves as the BepInEx IL2CPP entry point. It loads the texts, binds the choice settings and
 * installs the upkeep rule and the panel through one shared patcher. The mod switch then turns the
 * rule on or off and refreshes the panel. `Logger` is set before anything that can log.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using MelsaNex.ModCore;
using MelsaNex.ModCore.Tools;
using MelsaNex.UiKit;

namespace MelsaNex.Upkeep;

[BepInPlugin(Guid, Name, Version)]
[BepInDependency("MelsaNex.ModCore", BepInDependency.DependencyFlags.HardDependency)]
[BepInDependency("MelsaNex.UiKit", BepInDependency.DependencyFlags.HardDependency)]
[BepInProcess("Dice-Kingdoms.exe")]
public sealed class Plugin : BasePlugin
{
    public const string Guid = "org.melsanex.dicekingdoms.upkeep";
    public const string Name = "DiceKingdoms Upkeep";
    public const string Version = "1.0.3";

    internal static BepInEx.Logging.ManualLogSource Logger = null!;
    internal static bool On;
    private static readonly HashSet<string> Logged = new();

    public override void Load()
    {
        // Texts are loaded first, so the tooltips and titles built later can resolve their keys.
        Tx.Load();
        Logger = Log;
        Choices.Bind(Config);
        var patcher = new Patcher(Guid, Log);
        Upkeep.Install(patcher);
        Panel.Install(UiKit.UiKit.CreateScope(Guid), patcher);
        patcher.Summary();

        ModCore.ModCore.Mods.Switch(Config, true, false,
                                    "Turns the upkeep rule of this mod on or off.")
            .WhenOn(() => { On = true; Panel.Refresh(); }, () => { On = false; Panel.Refresh(); });
    }

    /// <summary>Logs an error only once per key.</summary>
    internal static void Once(string key, string message)
    {
        // `Add` returns false for a key already seen, so each key's error is logged at most once
        // per run.
        if (!Logged.Add(key)) return;
        Logger?.LogError(message);
    }
}
