/*
 * Loads the mod. Awake sets the shared log and binds the config before applying the assembly's
 * Harmony patches, because the transpiler logs while patching and GetRadius reads the bound entry.
 * A file watcher on the config file only raises a flag; Update, on the game's thread, consumes the
 * flag and reloads the config. OnDestroy stops watching and removes the patches.
 */
using System.IO;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace ComfortRadius;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
[BepInProcess("valheim.exe")]
public class ComfortRadiusPlugin : BaseUnityPlugin
{
    public const string PluginGuid = "velsavik.valheim.comfortradius";
    public const string PluginName = "ComfortRadius-Velsavik";
    public const string PluginVersion = "1.0.1";

    internal static ManualLogSource Log { get; private set; }

    private Harmony _harmony;
    private FileSystemWatcher _watcher;
    /// <summary>
    /// Volatile because watcher events arrive on a background thread while Update reads the flag
    /// every frame.
    /// </summary>
    private volatile bool _configChanged;

    private void Awake()
    {
        Log = Logger;
        ModConfig.Bind(Config);

        _harmony = new Harmony(PluginGuid);
        _harmony.PatchAll(typeof(ComfortRadiusPlugin).Assembly);

        WatchConfigFile();

        Log.LogInfo($"{PluginName} {PluginVersion} loaded, comfort radius {ModConfig.Radius.Value} m.");
    }

    /// <summary>Picks up manual edits to the .cfg while the game is running, no restart needed.</summary>
    private void WatchConfigFile()
    {
        _watcher = new FileSystemWatcher(
            Path.GetDirectoryName(Config.ConfigFilePath),
            Path.GetFileName(Config.ConfigFilePath))
        {
            NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName,
            IncludeSubdirectories = false,
        };

        _watcher.Changed += (_, _) => _configChanged = true;
        _watcher.Created += (_, _) => _configChanged = true;
        _watcher.Renamed += (_, _) => _configChanged = true;
        _watcher.EnableRaisingEvents = true;
    }

    private void Update()
    {
        if (!_configChanged)
            return;

        // Cleared before reloading, so a save that lands during the reload sets it again and is
        // picked up next frame.
        _configChanged = false;
        try
        {
            Config.Reload();
            Log.LogInfo($"Config reloaded: comfort radius {ModConfig.Radius.Value} m.");
        }
        catch (IOException)
        {
            // file still being written, try again next frame
            _configChanged = true;
        }
    }

    private void OnDestroy()
    {
        _watcher?.Dispose();
        _harmony?.UnpatchSelf();
    }
}
