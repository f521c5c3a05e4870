// Stand-in for BepInEx 5, the plug-in loader, which can't be had here: plug-in attributes and info, a logger that
// writes to standard output, and settings read from the config file. Not BepInEx's code; only what Minecraft Foods calls.
using System; using System.Collections.Generic; using System.Globalization; using System.IO; using System.Reflection; using BepInEx.Configuration; using BepInEx.Logging;

namespace BepInEx {
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class BepInPlugin : Attribute {
    public string GUID, Name; public Version Version;
    public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = new Version(Version); }
  }
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class BepInDependency : Attribute {
    public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
    /// <summary>
    /// Both the GUID and the flags are ignored here, while BepInEx uses them to order loading and
    /// to skip a plug-in whose hard dependency is missing.
    /// </summary>
    public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }
    public BepInDependency(string DependencyGUID, string MinimumDependencyVersion) { }
  }
  public sealed class PluginInfo { public BepInPlugin Metadata; }
  public static class Paths {
    public static string BepInExRootPath => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "BepInEx")).FullName;
  }
  public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour {
    public PluginInfo Info { get; }
    public ManualLogSource Logger { get; }
    public ConfigFile Config { get; }
    protected BaseUnityPlugin() {
      Info = new PluginInfo { Metadata = GetType().GetCustomAttribute<BepInPlugin>() };
      Logger = new ManualLogSource(Info.Metadata.Name);
      Config = new ConfigFile(Path.Combine(Paths.BepInExRootPath, "config", Info.Metadata.GUID + ".cfg"));
    }
  }
}
namespace BepInEx.Logging {
  public sealed class ManualLogSource {
    readonly string source;
    public ManualLogSource(string sourceName) => source = sourceName;
    void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{source}] {data}");
    public void LogInfo(object data) => Log("Info", data);
    public void LogWarning(object data) => Log("Warning", data);
    public void LogError(object data) => Log("Error", data);
  }
}
namespace BepInEx.Configuration {
  public abstract class AcceptableValueBase { }
  public sealed class AcceptableValueRange<T> : AcceptableValueBase { public T MinValue, MaxValue; public AcceptableValueRange(T minValue, T maxValue) { MinValue = minValue; MaxValue = maxValue; } }
  public sealed class ConfigDescription { public string Description; public AcceptableValueBase AcceptableValues; public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) { Description = description; AcceptableValues = acceptableValues; } }
  public sealed class ConfigEntry<T> { public T Value; public ConfigDescription Description; }
  public sealed class ConfigFile {
    readonly Dictionary<string, object> entries = new(); readonly Dictionary<string, string> saved = new();
    public string ConfigFilePath { get; }
    // Reads the values saved in the file ("[Section]" and "Key = Value" lines); nothing is written back.
    public ConfigFile(string configPath) {
      ConfigFilePath = configPath; string section = "";
      foreach (string line in File.Exists(configPath) ? File.ReadAllLines(configPath) : new string[0]) {
        if (line.StartsWith("[")) section = line.Trim().Trim('[', ']');
        else if (line.IndexOf('=') is int at and > 0) saved[section + "." + line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
      }
    }
    /// <summary>
    /// A value read from the file is not clamped to an AcceptableValueRange here, while BepInEx
    /// keeps a bound value within its range.
    /// </summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null) {
      string id = section + "." + key;
      if (!entries.TryGetValue(id, out var entry))
        entries[id] = entry = new ConfigEntry<T> { Value = saved.TryGetValue(id, out string text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue, Description = configDescription };
      return (ConfigEntry<T>)entry;
    }
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => Bind(section, key, defaultValue, new ConfigDescription(description));
  }
}
