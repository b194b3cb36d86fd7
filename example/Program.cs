using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host: what Unity and its editor do for the project's scripts. It builds the scene in code,
    /// runs the project's installers, starts the scene services and runs the engine loop.
    /// Arguments: [seconds of simulated time] (default 3).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "freeroutes") return FreeRouteScene.Run(args, Console.Out);
            if (args.Length > 0 && args[0] == "editor") return FreeRouteEditorScene.Run(Console.Out);
            if (args.Length > 0 && args[0] == "script") return ScriptMachineScene.RunDemo(Console.Out);
            float seconds = args.Length > 0 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) ? s : 3f;

            Engine.Reset();
            VehicleDatabaseScene.Build(Console.Out);
            RouteCreatorScene.Run(Console.Out);
            ServicesScene.Build(Console.Out);

            Engine.RunSeconds(seconds);
            Console.WriteLine($"Ran {Engine.FrameCount} frames, {Time.time:0.00} s of simulated time.");
            return 0;
        }
    }
}
