/*
 * Rewrites the game method's IL as Harmony patches it, so that each float constant equal to the
 * vanilla radius becomes a call to GetRadius. The method then reads the configured radius on every
 * run, and the number of rewrites is logged as a check.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;

namespace ComfortRadius;

/// <summary>
/// Replaces the comfort search radius in SE_Rested.GetNearbyComfortPieces.
/// </summary>
[HarmonyPatch(typeof(SE_Rested), "GetNearbyComfortPieces")]
internal static class ComfortRadiusPatch
{
    /// <summary>
    /// Resolved once by reflection, as the call target the transpiler writes in.
    /// </summary>
    private static readonly MethodInfo RadiusGetter =
        AccessTools.Method(typeof(ComfortRadiusPatch), nameof(GetRadius));

    private static float GetRadius() => ModConfig.Radius.Value;

    private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        var code = new List<CodeInstruction>(instructions);
        int replaced = 0;

        foreach (CodeInstruction instruction in code)
        {
            if (instruction.opcode == OpCodes.Ldc_R4 && instruction.operand is float f && f == ModConfig.VanillaRadius)
            {
                // The same instruction is changed in place, so any labels on it are kept. A call
                // to a parameterless method that returns float pushes one float, just as ldc.r4
                // does, so the stack stays balanced.
                instruction.opcode = OpCodes.Call;
                instruction.operand = RadiusGetter;
                replaced++;
            }
        }

        // Every match is replaced either way; with two matches, both become calls and only the log
        // level differs.
        if (replaced == 1)
            ComfortRadiusPlugin.Log.LogInfo("Comfort radius hooked to the config.");
        else
            ComfortRadiusPlugin.Log.LogWarning(
                $"Expected a single 10f in SE_Rested.GetNearbyComfortPieces, found {replaced}: " +
                "a game update may have changed the code, the mod needs checking.");

        return code;
    }
}
