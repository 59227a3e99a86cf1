/*
 * Drives ComfortRadiusPlugin through its Unity lifecycle methods by reflection. Each test runs in
 * a new temporary folder that acts as the game folder, so the plugin's config file is absent at
 * the start. The constructor sends console output to a writer to capture the stub logger, seeds
 * two comfort pieces 15 m and 25 m from the origin, and runs Awake. Dispose runs OnDestroy and
 * deletes the folder. The tests check the written config, that the default 20 m radius finds only
 * the 15 m piece, that an edited 30 m radius finds both after Update, that OnDestroy leaves
 * nothing found, and the transpiler's warning.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using HarmonyLib;
using Xunit;

namespace ComfortRadius.Tests;

// Harmony patches are process-wide, so every test stays in this one class.
public class ComfortRadiusPluginTests : IDisposable
{
    private readonly StringWriter _console = new();
    private readonly ComfortRadiusPlugin _plugin;

    public ComfortRadiusPluginTests()
    {
        // A new game folder for each test.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Console.SetOut(_console);
        SE_Rested.ComfortPieces.Clear();
        SE_Rested.ComfortPieces.AddRange([new(15, 0, 0), new(0, 0, 25)]);
        _plugin = new ComfortRadiusPlugin();
        Call("Awake");
    }

    public void Dispose()
    {
        Call("OnDestroy");
        // The current folder is the temporary one set in the constructor, so this removes that
        // test's game folder and its config.
        Directory.Delete(".", true);
    }

    // As Unity calls them.
    private void Call(string method) =>
        typeof(ComfortRadiusPlugin).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_plugin, null);

    private static float[] Found() => SE_Rested.GetNearbyComfortPieces(Vector3.Zero).Select(p => p.Length()).ToArray();

    [Fact]
    public void Awake_WritesConfigAndLogsRadius()
    {
        string cfg = File.ReadAllText($"BepInEx/config/{ComfortRadiusPlugin.PluginGuid}.cfg");

        Assert.StartsWith("[1 - Comfort]\n## Distance (in meters) within which", cfg);
        Assert.EndsWith("\nRadius = 20\n", cfg);
        Assert.Contains("loaded, comfort radius 20 m.", _console.ToString());
    }

    [Fact]
    public void Patch_FindsPiecesWithinConfiguredRadius()
    {
        Assert.Contains("Comfort radius hooked to the config.", _console.ToString());
        Assert.Equal([15f], Found());
    }

    [Fact]
    public void EditedConfig_IsUsedAfterNextFrames()
    {
        File.WriteAllText(_plugin.Config.ConfigFilePath, "Radius = 30");
        // Polls up to 100 frames 50 ms apart, about 5 s, because the file change reaches the
        // plugin some time after the write and only Update applies it. The loop stops at the first
        // reload message.
        for (int frame = 0; frame < 100 && !_console.ToString().Contains("reloaded"); frame++)
        {
            Thread.Sleep(50);
            Call("Update");
        }

        Assert.Contains("Config reloaded: comfort radius 30 m.", _console.ToString());
        Assert.Equal([15f, 25f], Found());
    }

    [Fact]
    public void OnDestroy_RemovesThePatch()
    {
        Call("OnDestroy");

        Assert.Empty(Found());
    }

    [Fact]
    public void Transpiler_WarnsOnSeveralRadii()
    {
        typeof(ComfortRadiusPlugin).Assembly.GetType("ComfortRadius.ComfortRadiusPatch")
            .GetMethod("Transpiler", BindingFlags.Static | BindingFlags.NonPublic)
            .Invoke(null, [new CodeInstruction[] { new(OpCodes.Ldc_R4, 10f), new(OpCodes.Ldc_R4, 10f) }]);

        Assert.Contains("found 2: a game update", _console.ToString());
    }
}
