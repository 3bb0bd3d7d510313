using MelsaNex.ModCore;
using MelsaNex.ModCore.Tools;

namespace MelsaNex.Upkeep;

/// <summary>The texts of this mod, loaded from texts.json (ModCore.Texts).</summary>
internal static class Tx
{
    internal static TextSet Set = null!;

    internal static void Load() => Set = ModCore.ModCore.Texts.Load("texts.json");

    /// <summary>
    /// When Set is null or Get returns null, the key itself is shown as the text.
    /// </summary>
    internal static string T(string key) => Set?.Get(key) ?? key;
    internal static string T(string key, params object?[] values) => Set?.Get(key, values) ?? key;
}
