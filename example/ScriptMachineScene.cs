using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BraveTia.Common;
using BraveTia.Machine;
using BraveTia.Parseator;
using BraveTia.SmartObjects;
using BraveTia.Syntax;
using Host;
using RouteCreator;
using TellaDor.Services;
using TellaDor.Services.Infraction;
using TellaDor.Services.Locutions;
using TellaDor.Services.TrainingManager;
using UnityEngine;
using Zenject;

namespace Example
{
    /// <summary>
    /// The script machine's part of the scene: the services the script classes call (views in src,
    /// stand-ins in stubs), the MainThreadHelper on the engine loop, and the machine.
    /// </summary>
    public class ScriptMachineScene
    {
        public VirtualMachine Machine;
        public FreeRouteRuntimeManager FreeRoutes;
        public TrafficService Traffic;
        public InfractionService Infractions;
        public LocutionService Locutions;
        public TrainingManagerSceneService TrainingManager;
        public InputService Input;
        private TextWriter log;
        private string drawn = "";

        public static ScriptMachineScene Build(TextWriter log = null)
        {
            var scene = new ScriptMachineScene { log = log };
            var container = new DiContainer();
            // The free routes of the sample exercise, which the FreeRoute commands play by name; the
            // manager is handed over as it is (injected by its own scene's container).
            scene.FreeRoutes = FreeRouteScene.Build(Path.Combine(AppContext.BaseDirectory, FreeRouteScene.SampleExercise));
            container.Bind<FreeRouteRuntimeManager>().FromMethod(c => scene.FreeRoutes);
            var root = new GameObject("ScriptMachine");
            var mainThread = root.AddComponent<MainThreadHelper>();
            scene.Locutions = root.AddComponent<LocutionService>();
            scene.Traffic = new TrafficService();
            scene.Infractions = new InfractionService();
            scene.TrainingManager = new TrainingManagerSceneService();
            scene.Input = new InputService();
            scene.TrainingManager.Steps.Add(new RouteTMStep(scene.Traffic));

            container.Bind<IGUIService>().FromInstance(root.AddComponent<GUIService>());
            container.Bind<ISpecialScreenService>().FromInstance(root.AddComponent<SpecialScreenService>());
            container.Bind<ITrafficService>().FromInstance(scene.Traffic);
            container.Bind<IInfractionService>().FromInstance(scene.Infractions);
            container.Bind<IGlobalLocutionService>().FromInstance(scene.Locutions);
            container.Bind<ITrainingManagerSceneService>().FromInstance(scene.TrainingManager);
            container.Bind<IInputService>().FromInstance(scene.Input);
            scene.Machine = new VirtualMachine(container, mainThread);
            log?.WriteLine("Script machine ready.");
            return scene;
        }

        /// <summary>
        /// Runs the list and drives engine frames until it is done (see Finish). True if it finished.
        /// </summary>
        public bool Run(List<object> instructions, float maxSeconds = 10f)
        {
            Machine.Run(instructions);
            return Finish(maxSeconds);
        }

        /// <summary>
        /// Drives engine frames until the running script is done (or until the host's own condition
        /// holds) or maxSeconds of real time have passed; prints what the frames drew whenever it
        /// changes. True if the script finished.
        /// </summary>
        public bool Finish(float maxSeconds = 10f, Func<bool> until = null)
        {
            var clock = Stopwatch.StartNew();
            while (Machine.IsRunning && clock.Elapsed.TotalSeconds < maxSeconds && (until == null || !until()))
            {
                Engine.RunFrame();
                Print();
                Thread.Sleep(1);
            }
            // One more frame runs the main-thread work queued by the script's last command.
            Engine.RunFrame();
            Print();
            return !Machine.IsRunning;
        }

        private void Print()
        {
            string now = string.Join(" | ", GUILayout.Drawn);
            if (now != drawn && log != null)
            {
                log.WriteLine($"  [{Time.time:0.00} s] {now}");
            }
            drawn = now;
        }

        /// <summary>
        /// A call of a class method: its arguments are pushed in order, then the method is called.
        /// </summary>
        public static List<object> Call(string method, params object[] arguments)
        {
            var list = new List<object>();
            foreach (var argument in arguments)
            {
                list.AddRange(new LiteralSyntax(argument).Compile());
            }
            list.Add(InstructionId.Call);
            list.Add(method);
            return list;
        }

        /// <summary>
        /// A small exercise script: a message from a variable, a watched infraction, a wait for
        /// Continue, a distance, a trigger switched off, a spoken locution waited for, a free route
        /// played, an ambulance, an objective and the results screen.
        /// </summary>
        public static List<object> Demo()
        {
            var parser = new Parser();
            var list = new List<object>();
            list.AddRange(new VariableSyntax("message", VariableOperationId.Declaration, parser).Compile());
            list.AddRange(new VariableSetSyntax("message", new LiteralSyntax("Drive to the bus stop"), parser).Compile());
            list.AddRange(new VariableSyntax("message", VariableOperationId.Read, parser).Compile());
            list.AddRange(Call("Infractions.StartChecking", "SpeedLimit"));
            list.AddRange(Call("Logger.ShowMessage"));
            list.AddRange(Call("Input.WaitAction", "Continue"));
            list.AddRange(Call("Infractions.HasBeenCommitted", "SpeedLimit"));
            list.AddRange(Call("Logger.ShowMessage"));
            list.AddRange(Call("Timer.WaitSeconds", 0.1f));
            list.AddRange(Call("Operations.Distance", "(0,0,0)", "(3,4,0)"));
            list.AddRange(Call("Logger.ShowMessage"));
            list.AddRange(Call("Trigger.Enable", "trigger_barrier", false));
            list.AddRange(Call("Locution.Play", "locution_1700", true));
            list.AddRange(Call("FreeRoute.Play", "CarRoute"));
            list.AddRange(Call("Traffic.Ambulance", "HARD"));
            list.AddRange(Call("Objective.Increase", "objective_1"));
            list.AddRange(Call("HelpScreens.AddResult", "Objective 1", "passed"));
            list.AddRange(Call("HelpScreens.ShowResults", 0f, 0f, 400f, 300f));
            list.AddRange(Call("Timer.WaitSeconds", 0.2f));
            list.AddRange(Call("HelpScreens.HideResults"));
            list.AddRange(Call("Timer.FinishExercise"));
            return list;
        }

        /// <summary>
        /// The example's start (argument "script"): builds the scene and runs the demo script to its
        /// end; the host presses Continue when the script waits for it.
        /// </summary>
        public static int RunDemo(TextWriter log)
        {
            Engine.Reset();
            var scene = Build(log);
            var barrier = new GameObject("Barrier");
            new GameObject("trigger_barrier").AddComponent<SmartObject>().transform.SetParent(barrier.transform);
            scene.Machine.Run(Demo());
            scene.Finish(until: () => scene.Input.SubscriberCount(InputService.Continue) > 0);
            log.WriteLine("  The driver speeds, then presses Continue.");
            scene.Infractions.Commit(InfractionId.SpeedLimit);
            scene.Input.Press("Continue");
            bool finished = scene.Finish();
            log.WriteLine($"Script {(finished ? "finished" : "still running")}; traffic asked: {string.Join(", ", scene.Traffic.Requests)}; " +
                $"objective_1 = {scene.Machine.Context.Objectives["objective_1"]}; barrier active: {barrier.activeSelf}; CarRoute playing: {scene.FreeRoutes._freeRoutes["CarRoute"].playRoute}, " +
                $"at {scene.FreeRoutes._freeRoutes["CarRoute"]._character.transform.position}; exercise ended: {scene.TrainingManager.ExerciseEnded}.");
            return finished ? 0 : 1;
        }
    }
}
