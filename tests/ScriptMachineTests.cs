/*
 * Runs scripts on the example scene's machine and checks what each run leaves behind: the labels
 * recorded in GUILayout.Drawn, the state of the scene's services, and the machine's context and
 * error. xUnit makes a new instance for each test, so each one starts from Engine.Reset and a
 * freshly built scene. A script is a flat list of call steps joined by Script. Steps pass values
 * along: getters produce values, Operations.Concatenate joins the last two, and Logger.ShowMessage
 * with no argument shows the result. Most tests use RunToEnd, which fails the test unless
 * scene.Run reports that the script finished.
 */
using System.Collections.Generic;
using System.Linq;
using BraveTia.Common;
using BraveTia.Parseator;
using BraveTia.SmartObjects;
using BraveTia.Syntax;
using Example;
using TellaDor.Services.Infraction;
using UnityEngine;
using Xunit;
using static Example.ScriptMachineScene;

namespace Tests
{
    /// <summary>
    /// The script commands and variables, run by the machine of the example's scene.
    /// </summary>
    public class ScriptMachineTests
    {
        private readonly ScriptMachineScene scene;

        /// <summary>
        /// Engine.Reset runs before Build, so each scene is built on a reset engine rather than on
        /// what an earlier test left behind.
        /// </summary>
        public ScriptMachineTests()
        {
            Engine.Reset();
            scene = Build();
        }

        /// <summary>
        /// Each Call or Compile result is a list of steps; the parts are flattened in order into
        /// one script, so the steps run in the order the arguments are given.
        /// </summary>
        private static List<object> Script(params List<object>[] parts)
        {
            return parts.SelectMany(part => part).ToList();
        }

        private void RunToEnd(params List<object>[] parts)
        {
            // The assertion only checks the bool that scene.Run returns; a machine error is
            // checked separately through scene.Machine.Error.
            Assert.True(scene.Run(Script(parts)), "the script did not finish");
        }

        private static string Drawn()
        {
            // Assertions compare against this joined text, so several labels read as one string,
            // for example "Video intro.mp4 | Gif turn.gif".
            return string.Join(" | ", GUILayout.Drawn);
        }

        [Fact]
        public void Logger_ShowsAndHidesTheMessage()
        {
            RunToEnd(Call("Logger.Log", "logged"), Call("Logger.ShowMessage", "Turn left"));
            Assert.Contains("Turn left", Drawn());

            // The hide runs as a separate script, and the check after it shows that Drawn reflects
            // the state after the latest run.
            RunToEnd(Call("Logger.HideMessage"));
            Assert.DoesNotContain("Turn left", Drawn());
        }

        [Fact]
        public void FreeRoute_ReachesEachSettingAndPlaysTheRouteByName()
        {
            const string car = "CarRoute";
            // Each Concatenate joins the two newest values: "9" and "2" give "92", then "925",
            // "9254", "9254True", and so on. The final ShowMessage takes the whole string with no
            // argument of its own.
            RunToEnd(Call("FreeRoute.SetMaxSpeed", car, 9f), Call("FreeRoute.SetAcceleration", car, 2f),
                Call("FreeRoute.SetForcedSpeed", car, 5f), Call("FreeRoute.SetBrakeIntensity", car, 4f), Call("FreeRoute.SetLoop", car, true),
                // Each value is read back on the script thread through MainThread.GetValue.
                Call("FreeRoute.GetMaxSpeed", car), Call("FreeRoute.GetAcceleration", car), Call("Operations.Concatenate"),
                Call("FreeRoute.GetForcedSpeed", car), Call("Operations.Concatenate"), Call("FreeRoute.GetBrakeIntensity", car),
                Call("Operations.Concatenate"), Call("FreeRoute.GetLoop", car), Call("Operations.Concatenate"),
                Call("FreeRoute.GetEnabled", car), Call("Operations.Concatenate"), Call("FreeRoute.GetLights", car),
                Call("Operations.Concatenate"), Call("Logger.ShowMessage"));
            // The values read back are max speed 9, acceleration 2, forced speed 5 and brake 4,
            // followed by loop True, enabled False and lights False.
            Assert.Equal("9254TrueFalseFalse", Drawn());

            // A new entity replaces the character on the route, and is read back at once.
            var route = scene.FreeRoutes._freeRoutes[car];
            // The original character's GameObject is kept so the test can see, after SetEntity,
            // that Unity reports it as destroyed (== null).
            GameObject carObject = route._character.gameObject;
            RunToEnd(Call("FreeRoute.SetEntity", car, "Ball"), Call("FreeRoute.GetEntity", car), Call("Logger.ShowMessage"), Call("FreeRoute.Play", car));
            Assert.Equal("Ball", Drawn());
            // Two simulated seconds of play must move the new ball character more than 2 along the
            // route.
            Engine.RunSeconds(2f);
            Assert.True(route.playRoute && carObject == null && route._character.isBall && route._character.distanceTraveled > 2f);
        }

        [Fact]
        public void HelpScreens_ShowTheVideoAndTheResultsRows()
        {
            // The arguments after each file name are the screen rectangle, as x, y, width and
            // height. The gif also takes two further numbers.
            RunToEnd(Call("HelpScreens.PlayVideo", "intro.mp4", 0f, 0f, 640f, 480f), Call("HelpScreens.PlayGif", "turn.gif", 0f, 0f, 64f, 48f, 10f, 3f),
                Call("HelpScreens.AddResult", "Speed", "52"), Call("HelpScreens.AddResult", "Lane", "ok"),
                Call("HelpScreens.ShowResults", 0f, 0f, 400f, 300f));
            Assert.Contains("Video intro.mp4 | Gif turn.gif", Drawn());
            Assert.Contains("Speed: 52 | Lane: ok", Drawn());

            // ShowResults is called again after HideResults so that the window is drawn. The
            // checks show that its title remains and the rows are gone.
            RunToEnd(Call("HelpScreens.Hide", "video"), Call("HelpScreens.HideResults"),
                Call("HelpScreens.ShowResults", 0f, 0f, 400f, 300f));
            Assert.DoesNotContain("intro.mp4", Drawn());
            Assert.DoesNotContain("Speed", Drawn());
            Assert.Contains("Results", Drawn());
        }

        [Fact]
        public void Objective_RaisesAndLowersItsScore()
        {
            // Two increases and one decrease leave the "stop" score at 2 - 1 = 1 in the machine
            // context.
            RunToEnd(Call("Objective.Increase", "stop"), Call("Objective.Increase", "stop"), Call("Objective.Decrease", "stop"));
            Assert.Equal(1, scene.Machine.Context.Objectives["stop"]);
        }

        [Fact]
        public void Operations_PopArgumentsInReverseOrder()
        {
            // Because arguments are popped in reverse, the first argument still ends up first in
            // the text: "head" then "tail".
            RunToEnd(Call("Operations.Concatenate", "head", "tail"), Call("Logger.ShowMessage"));
            Assert.Contains("headtail", Drawn());

            // The arguments are value, min and max: 12 clamped to [0, 10] gives 10.
            RunToEnd(Call("Operations.Clamp", 12f, 0f, 10f), Call("Logger.ShowMessage"));
            Assert.Equal("10", Drawn());

            // Points are accepted with or without parentheses. From (1,2,3) to (4,6,3) the offsets
            // are 3, 4 and 0, so the distance is 5.
            RunToEnd(Call("Operations.Distance", "(1,2,3)", "4,6,3"), Call("Logger.ShowMessage"));
            Assert.Equal("5", Drawn());

            // Points are read alike on a machine whose decimal separator is a comma.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("es-ES");
            try
            {
                // With es-ES as the default culture, "1.5" is still read as one and a half. The
                // offsets 1.5, 2 and 0 give √6.25 = 2.5.
                RunToEnd(Call("Operations.Distance", "(0,0,0)", "1.5,2,0"), Call("Logger.ShowMessage"));
            }
            finally
            {
                // The default culture is restored in finally, so a failed run does not leave es-ES
                // set for later tests.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
            }
            Assert.Equal("2.5", Drawn());
        }

        [Fact]
        public void Timer_WaitsAndFinishesTheExercise()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The wait is measured with a wall-clock stopwatch, so Timer.WaitSeconds must hold the
            // script for at least 0.3 real seconds.
            RunToEnd(Call("Timer.WaitSeconds", 0.3f), Call("Timer.FinishExercise"));
            Assert.True(clock.Elapsed.TotalSeconds >= 0.3);
            Assert.True(scene.TrainingManager.ExerciseEnded);
        }

        [Fact]
        public void Traffic_AsksForHazardsAtTheirDifficulty()
        {
            // Names are matched regardless of case ("HARD", "dog"). The assertions below show the
            // requests that each call produces.
            RunToEnd(Call("Traffic.ChangeIntensity", "moderate"), Call("Traffic.Ambulance", "HARD"),
                Call("Traffic.Cross", "dog", "Easy"), Call("Traffic.StartTrafficRoute", "route_1"),
                Call("Traffic.StartTrafficRoute", "route_2"), Call("Traffic.StopTrafficRoute", "route_1"));
            Assert.Equal(0.66f, scene.Traffic.TrafficIntensity);
            Assert.Equal(new[] { "SpawnVehicleByDistance emergency 30", "SpawnCrossingEntityByDifficulty Dog Easy" }, scene.Traffic.Requests);
            // Stopping route_1 leaves only route_2 playing.
            Assert.Equal(new[] { "route_2" }, scene.Traffic.PlayingRoutes);
        }

        [Fact]
        public void Input_WaitsForTheActionUntilItsPress()
        {
            // This press happens before the wait subscribes, and the later assertion shows that it
            // does not release the wait.
            scene.Input.Press("Continue");
            // Machine.Run is called directly, without RunToEnd, so the test keeps control while
            // the script waits.
            scene.Machine.Run(Call("Input.WaitAction", "Continue"));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Frames are stepped until the wait has subscribed to the Continue action, with a
            // five-second wall-clock cap so that a broken wait cannot hang the test.
            while (scene.Input.SubscriberCount(Host.InputService.Continue) == 0 && clock.Elapsed.TotalSeconds < 5)
            {
                Engine.RunFrame();
            }
            // Ten more frames show that the machine stays blocked without a press that comes after
            // the subscription.
            Engine.RunFrames(10);
            Assert.True(scene.Machine.IsRunning);

            scene.Input.Press("Continue");
            Assert.True(scene.Finish());
        }

        [Fact]
        public void Locution_WaitsForTheSpeechAndPlaysAOneShotOnceUntilRestart()
        {
            // The true argument makes the step wait for the speech. The name is recorded as spoken
            // but not drawn.
            RunToEnd(Call("Locution.Play", "locution_1700", true));
            Assert.Equal(new[] { "locution_1700" }, scene.Locutions.Spoken);
            Assert.DoesNotContain("locution_1700", Drawn());

            // The second PlayOneShot of locution_1 is skipped; after Restart the same one-shot
            // plays again, so it appears twice in Spoken.
            RunToEnd(Call("Locution.PlayOneShot", "locution_1", false), Call("Locution.PlayOneShot", "locution_1", false),
                Call("Locution.Restart"), Call("Locution.PlayOneShot", "locution_1", true));
            Assert.Equal(new[] { "locution_1700", "locution_1", "locution_1" }, scene.Locutions.Spoken);
        }

        [Fact]
        public void Infractions_AreCommittedOnlyWhileWatched()
        {
            // The same step list is reused in two runs, so both runs check the same infraction.
            var check = Call("Infractions.HasBeenCommitted", "Collision");
            RunToEnd(Call("Infractions.StartChecking", "Collision"), check, Call("Logger.ShowMessage"));
            Assert.Equal("False", Drawn());

            // Both infractions are committed, but only Collision is being watched, which gives
            // "True" followed by "False".
            scene.Infractions.Commit(InfractionId.Collision);
            scene.Infractions.Commit(InfractionId.SpeedLimit);
            RunToEnd(check, Call("Infractions.HasBeenCommitted", "SpeedLimit"), Call("Operations.Concatenate"),
                Call("Logger.ShowMessage"));
            Assert.Equal("TrueFalse", Drawn());

            // A bad name is logged and reads as not committed.
            RunToEnd(Call("Infractions.StartChecking", "NoSuchInfraction"), Call("Infractions.HasBeenCommitted", "NoSuchInfraction"),
                Call("Logger.ShowMessage"));
            Assert.Equal("False", Drawn());
            RunToEnd(Call("Infractions.StopChecking", "Collision"));
        }

        [Fact]
        public void Trigger_SwitchesItsParentAndLeavesARootTriggerAlone()
        {
            // The trigger's parent is "Gate", so disabling the trigger deactivates Gate.
            // "trigger_root" has no parent and serves as the root case.
            var gate = new GameObject("Gate");
            var trigger = new GameObject("trigger_gate");
            trigger.transform.SetParent(gate.transform);
            trigger.AddComponent<SmartObject>();
            new GameObject("trigger_root").AddComponent<SmartObject>();

            // Disabling the root trigger must leave the machine with no error, as the next check
            // confirms.
            RunToEnd(Call("Trigger.Enable", "trigger_gate", false), Call("Trigger.Enable", "trigger_root", false));
            Assert.False(gate.activeSelf);
            Assert.Null(scene.Machine.Error);

            RunToEnd(Call("Trigger.Enable", "trigger_gate", true));
            Assert.True(gate.activeSelf);
        }

        [Fact]
        public void Variables_AreDeclaredSetAndRead_GlobalsOutliveTheirRun()
        {
            // One parser is shared by all the syntax objects. Each Compile yields a list of steps
            // that can be passed to RunToEnd.
            var parser = new Parser();
            RunToEnd(new VariableSyntax("speed", VariableOperationId.Declaration, parser).Compile(),
                new VariableSyntax("total", VariableOperationId.GlobalDeclaration, parser).Compile(),
                new VariableSetSyntax("speed", new LiteralSyntax("fast"), parser).Compile(),
                new VariableSetSyntax("total", new LiteralSyntax(3f), parser).Compile(),
                new VariableSyntax("speed", VariableOperationId.Read, parser).Compile(),
                Call("Logger.ShowMessage"));
            Assert.Equal("fast", Drawn());

            // Declared again on a later run, the global keeps its value.
            RunToEnd(new VariableSyntax("total", VariableOperationId.GlobalDeclaration, parser).Compile(),
                new VariableSyntax("total", VariableOperationId.Read, parser).Compile(), Call("Logger.ShowMessage"));
            Assert.Equal("3", Drawn());

            // "speed" was declared locally in an earlier run, so reading it here sets the error.
            // The "after" message never draws, and Drawn still shows the "3" from the previous
            // run.
            RunToEnd(new VariableSyntax("speed", VariableOperationId.Read, parser).Compile(), Call("Logger.ShowMessage", "after"));
            Assert.Contains("'speed' is not declared", scene.Machine.Error.Message);
            Assert.Equal("3", Drawn());
        }
    }
}
