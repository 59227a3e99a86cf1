/*
 * Holds the vanilla radius that the transpiler matches and the user's radius entry. Bind creates
 * that entry in the plugin's config file with a default of 20 m and a range of 1 to 100 m.
 */
using BepInEx.Configuration;

namespace ComfortRadius;

internal static class ModConfig
{
    /// <summary>Base vanilla game radius, in meters.</summary>
    internal const float VanillaRadius = 10f;

    /// <summary>
    /// Null until Bind runs.
    /// </summary>
    internal static ConfigEntry<float> Radius;

    internal static void Bind(ConfigFile cfg)
    {
        Radius = cfg.Bind(
            section: "1 - Comfort",
            key: "Radius",
            defaultValue: 20f,
            configDescription: new ConfigDescription(
                "Distance (in meters) within which comfort pieces (beds, chairs, banners, fires...) count towards the comfort level. The vanilla game uses 10. Can be changed while the game is running: comfort is recalculated every few seconds. Values above ~60 m make little difference, because distant pieces are not loaded.",
                new AcceptableValueRange<float>(1f, 100f)));
    }
}
