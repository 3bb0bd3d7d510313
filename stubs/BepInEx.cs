// Stand-in for the BepInEx mod loader (IL2CPP), with settings in memory.
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) => Name = name;
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public BepInDependency(string guid, DependencyFlags flags) { }
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
    }

    public sealed class BepInProcess(string name) : Attribute { public string Name => name; }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin() => Log = new(GetType().GetCustomAttribute<BepInPlugin>()!.Name);
        public ManualLogSource Log { get; }
        public ConfigFile Config { get; } = new();
        public abstract void Load();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string name)
    {
        public void LogInfo(object data) => Console.WriteLine($"[Info: {name}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning: {name}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error: {name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<string, object> _entries = new();

        /// <summary>
        /// Settings live only in this dictionary and the description is ignored, while BepInEx
        /// saves bound entries to a config file on disk.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            (ConfigEntry<T>)(_entries.TryGetValue(section + "/" + key, out var e) ? e : _entries[section + "/" + key] = new ConfigEntry<T>(defaultValue));
    }

    public class ConfigEntry<T>(T current)
    {
        public event EventHandler? SettingChanged;

        public T Value
        {
            get => current;
            set
            {
                if (Equals(current, value)) return;
                current = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
