// Stand-in for BepInEx, not served here: only the members that the plugin calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute
    {
        public string GUID => guid;
        public string Name => name;
        public string Version => version;
    }

    public class BepInProcess(string processName) : Attribute
    {
        public string ProcessName => processName;
    }

    public abstract class BaseUnityPlugin
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            // The current folder is the game's.
            Config = new ConfigFile(Path.GetFullPath($"BepInEx/config/{info.GUID}.cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine($"[Info:{sourceName}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile(string configFilePath)
    {
        internal Dictionary<string, string> Values = new();

        public string ConfigFilePath => configFilePath;

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
            where T : IParsable<T>, IComparable<T>
        {
            // The file is written only when it is missing; BepInEx's Bind also saves an existing
            // file, with the new entry added to it.
            if (!File.Exists(configFilePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(configFilePath));
                File.WriteAllText(configFilePath, string.Create(CultureInfo.InvariantCulture,
                    $"[{section}]\n## {configDescription.Description}\n{key} = {defaultValue}\n"));
            }
            Reload();
            return new ConfigEntry<T>(this, key, defaultValue, configDescription.AcceptableValues);
        }

        // Only reads: a write here would wake the plugin's watcher again.
        public void Reload()
        {
            string[] lines = File.ReadAllLines(configFilePath);
            Values = new();
            foreach (string line in lines)
                if (line.Split('=', 2, StringSplitOptions.TrimEntries) is [var key, var value])
                    Values[key] = value;
        }
    }

    public class ConfigEntry<T>(ConfigFile file, string key, T defaultValue, object acceptableValues)
        where T : IParsable<T>, IComparable<T>
    {
        public T Value => !T.TryParse(file.Values.GetValueOrDefault(key), CultureInfo.InvariantCulture, out T value)
            ? defaultValue
            : acceptableValues is AcceptableValueRange<T> range ? range.Clamp(value) : value;
    }

    public class ConfigDescription(string description, object acceptableValues)
    {
        public string Description => description;
        public object AcceptableValues => acceptableValues;
    }

    public class AcceptableValueRange<T>(T minValue, T maxValue) where T : IComparable<T>
    {
        public T Clamp(T value) =>
            value.CompareTo(minValue) < 0 ? minValue : value.CompareTo(maxValue) > 0 ? maxValue : value;
    }
}

namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        // HarmonyX's UnpatchSelf: undoes only the patches made under this instance's Id.
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
