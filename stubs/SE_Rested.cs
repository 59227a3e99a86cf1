// Stand-in for the game's SE_Rested: only the search that the plugin patches.
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;

public static class SE_Rested
{
    public static readonly List<Vector3> ComfortPieces = new();

    // Not inlined, so the patch reaches every caller; the 10f stays in this body for the transpiler.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<Vector3> GetNearbyComfortPieces(Vector3 point)
    {
        var found = new List<Vector3>();
        foreach (Vector3 piece in ComfortPieces)
            if (Vector3.Distance(piece, point) < 10f)
                found.Add(piece);
        return found;
    }
}
