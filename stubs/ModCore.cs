// Stand-in for the maker's ModCore library; the host drives the match.
using System.Text.Json;
using BepInEx.Configuration;
using BepInEx.Logging;
using DiceKingdoms.Game;
using HarmonyLib;

namespace MelsaNex.ModCore
{
    public enum MatchPhase { Build, Harvest, Combat }

    public record MatchPlayer(ulong Id, bool IsAI, Island Island);

    public class TextSet(Dictionary<string, Dictionary<string, string>> texts)
    {
        public string? Get(string key) => Find(ModCore.Texts.Language, key) ?? Find("en", key);
        public string? Get(string key, params object?[] values) => Get(key) is { } text ? string.Format(text, values) : null;
        private string? Find(string language, string key) => texts.GetValueOrDefault(language)?.GetValueOrDefault(key);
    }

    public class ModSwitch(ConfigEntry<bool> enabled)
    {
        public void WhenOn(Action on, Action off)
        {
            void Apply() => (enabled.Value ? on : off)();
            Apply();
            enabled.SettingChanged += (_, _) => Apply();
        }
    }

    public static class ModCore
    {
        public static class Match
        {
            public static event Action? Started, Ended;
            public static event Action<MatchPhase>? PhaseEntered;
            public static bool Running { get; private set; }
            public static int Turn { get; private set; }
            public static MatchPhase Phase { get; private set; }

            public static void Start(params MatchPlayer[] players)
            {
                (Players.All, Running, Turn, Phase) = (players, true, 0, MatchPhase.Build);
                Started?.Invoke();
            }

            public static void Enter(int turn, MatchPhase phase) { (Turn, Phase) = (turn, phase); PhaseEntered?.Invoke(phase); }

            public static void End() { Running = false; Ended?.Invoke(); }
        }

        public static class Lobby
        {
            public static class PlayerValues
            {
                private static readonly Dictionary<(ulong, string), string> Values = new();
                public static string Get(ulong playerId, string key) => Values.GetValueOrDefault((playerId, key), "");
                public static void Set(string key, string value) => Values[(Players.Local?.Id ?? 0, key)] = value;
            }
        }

        public static class Players
        {
            public static MatchPlayer? Local { get; set; }
            public static MatchPlayer[] All { get; set; } = [];
        }

        public static class Texts
        {
            public static event Action? LanguageChanged;
            public static string Language { get; private set; } = "en";
            public static void ChangeLanguage(string language) { Language = language; LanguageChanged?.Invoke(); }

            public static TextSet Load(string file) => new(JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)))!);
        }

        public static class BuildActions
        {
            public static bool Plan(BuildData data, int action, Cell cell)
            {
                if (!data.Island.Cells.Contains(cell) || cell.Planned != null) return false;
                cell.Planned = action;
                return true;
            }
        }

        public static class Mods
        {
            public static ModSwitch Switch(ConfigFile config, bool defaultOn, bool needsRestart, string description) =>
                new(config.Bind("General", "Enabled", defaultOn, description));
        }
    }
}

namespace MelsaNex.ModCore.Tools
{
    public class Patcher(string id, ManualLogSource log)
    {
        private readonly Harmony _harmony = new(id);
        private int _applied, _failed;

        public void Patch(Type type, string method, Type patchesType, string? prefix = null, string? postfix = null)
        {
            try
            {
                _harmony.Patch(AccessTools.Method(type, method), prefix == null ? null : new HarmonyMethod(patchesType, prefix),
                    postfix == null ? null : new HarmonyMethod(patchesType, postfix));
                _applied++;
            }
            catch (Exception e) { _failed++; log.LogError($"patch {type.Name}.{method}: {e.Message}"); }
        }

        public void Summary() => log.LogInfo($"patches: {_applied} applied, {_failed} failed");
    }
}
