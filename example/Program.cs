// Stands in for the game and Unity's frame loop: loads the plugin, runs frames until Enter, unloads it.
using System;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ComfortRadius;

SE_Rested.ComfortPieces.AddRange(args.Select(d => new Vector3(float.Parse(d), 0, 0)));
var plugin = new ComfortRadiusPlugin();
void Call(string method) =>
    typeof(ComfortRadiusPlugin).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
void PrintCount() =>
    Console.WriteLine($"In reach: {SE_Rested.GetNearbyComfortPieces(Vector3.Zero).Count} of {args.Length}");

Call("Awake");
Task enter = Task.Run(Console.ReadLine);
for (int frame = 0; !enter.IsCompleted; frame++)
{
    Call("Update");
    if (frame % 20 == 0)
        PrintCount();
    Thread.Sleep(100);
}
Call("OnDestroy");
PrintCount();
