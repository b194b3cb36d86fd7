/*
 * Builds exercise XML for free routes in memory, writes it to a temporary file, loads it into the
 * example scene and plays the routes. The tests then step the engine frame by frame or by seconds
 * and check speeds, node indices, facing, lights and shader values on the characters the runtime
 * manager spawned. Node, Route and Straight only produce XML text. Play ties them to Exercise,
 * which resets the engine before each build, so no test sees another's objects. The 0.02 slack in
 * the speed checks matches one frame of acceleration at a 0.02 s step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Example;
using RouteCreator;
using TrainingManager;
using UnityEngine;
using Xunit;

/// <summary>
/// Free routes in simulation mode, through the example's scene: an exercise's routes are
/// rebuilt by the runtime manager on the ground and played.
/// </summary>
public class FreeRouteTests
{
    /// <summary>
    /// Returns one node element. A negative forced speed means none: forceVehicleSpeed is written
    /// false and forcedSpeed is clamped to 0, while forced: 4 gives true and 4. Invariant
    /// formatting keeps 7.5 as "7.5" whatever the machine's culture.
    /// </summary>
    private static string Node(int id, float x, float z = 0f, float max = 10f, float accel = 2f, float brake = 0f,
        bool lights = false, bool backwards = false, float forced = -1f)
    {
        return FormattableString.Invariant(
            $"<node><id>{id}</id><nodePos><x>{x}</x><y>0</y><z>{z}</z></nodePos><lights>{Xml(lights)}</lights>") +
            FormattableString.Invariant(
            $"<backwards>{Xml(backwards)}</backwards><forceVehicleSpeed>{Xml(forced >= 0f)}</forceVehicleSpeed><forcedSpeed>{Math.Max(forced, 0f)}</forcedSpeed>") +
            FormattableString.Invariant(
            $"<maxSpeed>{max}</maxSpeed><accelerationInms2>{accel}</accelerationInms2><brakeIntensity>{brake}</brakeIntensity><isPartOfLineRenderPath>true</isPartOfLineRenderPath></node>");
    }

    /// <summary>
    /// Wraps the nodes, in the order given, in one freeRoute element. The id attribute is the
    /// name's length, so "Mixed" gets id 5, and straightOrCurved is always curved.
    /// </summary>
    private static string Route(string name, string prefab, bool loop, float initialSpeed, params string[] nodes)
    {
        return FormattableString.Invariant(
            $"<freeRoute><FreeRouteData id=\"{name.Length}\" name=\"{name}\" prefab=\"{prefab}\"><nodes>{string.Concat(nodes)}</nodes>") +
            FormattableString.Invariant(
            $"<straightOrCurved>curved</straightOrCurved><initialSpeedInKmh>{initialSpeed}</initialSpeedInKmh><loop>{Xml(loop)}</loop></FreeRouteData></freeRoute>");
    }

    /// <summary>
    /// bool's own ToString gives "True"/"False", which XML boolean parsing rejects, so the
    /// lowercase words are written by hand.
    /// </summary>
    private static string Xml(bool value)
    {
        return value ? "true" : "false";
    }

    /// <summary>A straight route along x, a node every 20 m, all with the same settings.</summary>
    private static string Straight(string name, string prefab, bool loop = false, float initialSpeed = 0f, float max = 10f, float accel = 2f)
    {
        // Nodes 0 to 3 sit at x = 0, 20, 40 and 60 with z = 0, so every straight route is 60 m
        // long.
        return Route(name, prefab, loop, initialSpeed,
            Enumerable.Range(0, 4).Select(i => Node(i, 20f * i, max: max, accel: accel)).ToArray());
    }

    private static FreeRouteRuntimeManager Exercise(string path)
    {
        // Clears the previous scene before building, which is what keeps the tests apart.
        Engine.Reset();
        FreeRouteRuntimeManager manager = FreeRouteScene.Build(path);
        // One frame is run before returning, so whatever the scene does on its first frame has
        // happened before the caller inspects the manager.
        Engine.RunFrame();
        return manager;
    }

    /// <summary>Builds the scene for an exercise of these routes and plays them all.</summary>
    private static FreeRouteRuntimeManager Play(params string[] routes)
    {
        // A 32-digit hex GUID with no hyphens makes each file name unique, so runs never overwrite
        // each other's exercise.
        string path = Path.Combine(AppContext.BaseDirectory, "FreeRouteTests_" + Guid.NewGuid().ToString("N") + ".xml");
        File.WriteAllText(path, "<TrainingManagerExercise><freeRoutes>" + string.Concat(routes) + "</freeRoutes></TrainingManagerExercise>");
        FreeRouteRuntimeManager manager = Exercise(path);
        // By now the exercise has been built and its first frame run, and nothing afterwards reads
        // the file.
        File.Delete(path);
        // Sets every route going, as the first test relies on; it also clears editionStatus.
        manager.setAllFreeRoutesReady();
        return manager;
    }

    private static FreeRouteCharacter Character(FreeRouteRuntimeManager manager, string route)
    {
        // Looks the route up by its exact name, so an unknown name throws KeyNotFoundException, as
        // a later test checks.
        return manager._freeRoutes[route]._character;
    }

    [Fact]
    public void SampleExercisePlaysItsVehiclePedestrianAndBall()
    {
        Engine.Reset();
        // Built by hand rather than through Exercise, so the ground's layer can be changed before
        // the first frame runs.
        FreeRouteRuntimeManager manager = FreeRouteScene.Build(Path.Combine(AppContext.BaseDirectory, FreeRouteScene.SampleExercise));
        // Sand is ground too: the routes are rebuilt on it.
        GameObject.Find("Ground").layer = LayerMask.NameToLayer("P_SandTerrain");
        Engine.RunFrame();
        // The keys come back in the exercise's route order.
        Assert.Equal(new[] { "CarRoute", "PedestrianRoute", "BallRoute" }, manager._freeRoutes.Keys);
        Transform ball = Character(manager, "BallRoute").transform;
        // The mesh's world rotation before play, compared later to prove the ball rolled.
        Quaternion ballRoll = ball.GetChild(0).rotation;
        // Set first so the next call can be seen to clear it.
        manager._freeRoutes["BallRoute"].editionStatus = true;
        manager.setAllFreeRoutesReady();
        Assert.False(manager._freeRoutes["BallRoute"].editionStatus);
        Engine.RunSeconds(3f);

        Assert.Empty(Debug.Messages);
        foreach (string route in manager._freeRoutes.Keys)
        {
            // More than 3 m in 3 s means an average above 1 m/s for every route.
            Assert.True(Character(manager, route).distanceTraveled > 3f, route);
            Assert.True(manager.getEnabled(route), route);
        }
        FreeRouteCharacter car = Character(manager, "CarRoute");
        Assert.Equal("Car", car.gameObject.name);
        Transform frontLeft = car.transform.Find("Wheel_FL");
        // Any angle away from identity on the wheel's child shows the wheels have turned.
        Assert.NotEqual(0f, Quaternion.Angle(Quaternion.identity, frontLeft.GetChild(0).localRotation));
        FreeRouteCharacter pedestrian = Character(manager, "PedestrianRoute");
        Assert.True(pedestrian.animator.enabled);
        Assert.Equal("PedestrianLocomotion", pedestrian.animator.runtimeAnimatorController.name);
        // The animator takes km/h: 1.5 m/s × 3.6 = 5.4, compared to three decimals.
        Assert.Equal(pedestrian.speed.magnitude * 3.6f, pedestrian.animator.GetFloat("Speed"), 3);
        // The ball rolls about its own centre: its mesh turns and stays on the ball.
        Assert.True(Quaternion.Angle(ballRoll, ball.GetChild(0).rotation) > 1f);
        // The mesh's centre stays within 1 cm of a point 0.25 m above the ball's root.
        Assert.True(Vector3.Distance(ball.position + new Vector3(0f, 0.25f, 0f), ball.GetChild(0).position) < 0.01f);

        // The car's lights follow the node it is on: off on the first, on from the second.
        Engine.RunSeconds(4f);
        // Seven seconds in all have passed, and the car is now past the first node.
        Assert.Equal(1, manager._freeRoutes["CarRoute"]._currentNode);
        Assert.True(car.lights);
    }

    [Fact]
    public void RouteWrittenAsXmlReadsBackWithItsNodeSettings()
    {
        // Every node differs, so a field dropped or swapped in the round trip would show. Node 2's
        // forced speed of 4 writes forceVehicleSpeed true.
        FreeRouteRuntimeManager manager = Play(
            Route("Mixed", "Car", true, 2.5f,
                Node(0, 0f, max: 7.5f, accel: 1.25f, lights: true),
                Node(1, 15f, 3f, brake: 2f, backwards: true),
                Node(2, 30f, -3f, forced: 4f),
                Node(3, 45f)));
        FreeRouteController written = manager._freeRoutes["Mixed"];
        // The XML never sets this flag, so it is set here to carry a true value through
        // serialization.
        written.routeData.nodes[3].isPasiveNode = true;

        var serializer = new XmlSerializer(typeof(TrainingManagerExercise));
        var text = new StringWriter();
        // The round trip goes through a StringWriter, so no file is involved.
        serializer.Serialize(text, new TrainingManagerExercise { FreeRoutes = { written } });
        var exercise = (TrainingManagerExercise)serializer.Deserialize(new StringReader(text.ToString()));

        TMFreeRouteData read = exercise.FreeRoutes.Single().routeData;
        // A tuple compares every field in one assert and reports all of them on failure.
        Assert.Equal(("Mixed", "Car", 2.5f, true, TMFreeRouteData.FreeRouteType.curved),
            (read.name, read.prefab, read.initialSpeed, read.loop, read.straightOrCurved));
        List<FreeRouteNode.Settings> settings = read.nodeSettingsSerializable;
        Assert.Equal(4, settings.Count);
        for (int i = 0; i < 4; i++)
        {
            FreeRouteNode.Settings a = written.routeData.nodes[i].settings, b = settings[i];
            // All eleven settings must survive, node by node, in order.
            Assert.Equal(
                (a.id, a.nodePos, a.lights, a.backwards, a.forceVehicleSpeed, a.forcedSpeed, a.maxSpeed, a.accelerationInms2, a.brakeIntensity, a.isPasiveNode, a.isPartOfLineRenderPath),
                (b.id, b.nodePos, b.lights, b.backwards, b.forceVehicleSpeed, b.forcedSpeed, b.maxSpeed, b.accelerationInms2, b.brakeIntensity, b.isPasiveNode, b.isPartOfLineRenderPath));
        }
        // z comes from Node's second positional argument, and y is always 0.
        Assert.Equal(new Vector3(15f, 0f, 3f), settings[1].nodePos);
    }

    [Fact]
    public void RuntimeManagerPlaysStopsResumesResetsAndSetsRoutesByName()
    {
        // Two routes, so calls by name can be shown to touch only their own route.
        FreeRouteRuntimeManager manager = Play(Straight("Walk", "Pedestrian", max: 1.5f, accel: 1f), Straight("Drive", "Car"));
        FreeRouteCharacter car = Character(manager, "Drive");
        Animator walker = Character(manager, "Walk").animator;
        Engine.RunSeconds(2f);
        manager.stopRoute("Drive");
        manager.stopRoute("Walk");
        Vector3 stoppedAt = car.transform.position;
        Engine.RunSeconds(1f);
        // Exact equality: a stopped route moves not even a fraction in 1 s.
        Assert.Equal(stoppedAt, car.transform.position);
        Assert.False(manager.getEnabled("Drive") || walker.enabled);
        manager.resumeRoute("Drive");
        manager.resumeRoute("Walk");
        Engine.RunSeconds(1f);
        Assert.True(car.transform.position.x > stoppedAt.x);
        Assert.True(manager.getEnabled("Walk") && walker.enabled);

        // Reset hides the character and places it before the first node, x below 0, with its
        // distance cleared.
        manager.resetRoute("Drive");
        Assert.False(car.gameObject.activeSelf);
        Assert.True(car.transform.position.x < 0f);
        Assert.Equal(0f, car.distanceTraveled);
        // Playing after a reset shows the character again and moves it past x = 0.
        manager.playRoute("Drive");
        Engine.RunSeconds(1f);
        Assert.True(car.gameObject.activeSelf && car.transform.position.x > 0f);

        // Each setting reaches its own value, on the node the route is at.
        manager.setMaxSpeed("Drive", 8f);
        manager.setAcceleration("Drive", 3f);
        manager.setForcedSpeed("Drive", 6f);
        manager.setBrakeIntensity("Drive", 0.5f);
        manager.setInitialSpeed("Drive", 1f);
        manager.setLoop("Drive", true);
        Assert.Equal((8f, 3f, 6f, 0.5f, 1f, true), (manager.getMaxSpeed("Drive"), manager.getAcceleration("Drive"),
            manager.getForcedSpeed("Drive"), manager.getBrakeIntensity("Drive"), manager.getInitialSpeed("Drive"), manager.getLoop("Drive")));
        // Node 2 keeps the 10 it got from Straight.
        Assert.Equal(10f, manager._freeRoutes["Drive"].routeData.nodes[2].maxSpeed);
        Assert.False(manager.getBackwards("Drive"));
        manager.setBackwards("Drive");
        Engine.RunFrame();
        // Forward x below -0.9 means the car faces within about 26° of -x, turned round after a
        // single frame.
        Assert.True(manager.getBackwards("Drive") && car.transform.forward.x < -0.9f);
        Assert.Equal("Car", manager.getEntity("Drive"));

        // Lights: a car has them, a bicycle or a pedestrian has none.
        Assert.True(manager.entityHasLights("Car"));
        Assert.False(manager.entityHasLights("Pedestrian") || manager.entityHasLights("Bicycle"));
        manager.setLights("Drive", true);
        manager.setLights("Walk", true);
        Assert.True(manager.getLights("Drive") && car.lights);
        // A pedestrian has no lights, so asking for them leaves getLights false.
        Assert.False(manager.getLights("Walk"));

        // Enabled goes the ways of stop and resume: the pedestrian's animation follows.
        manager.setEnabled("Walk", false);
        Assert.False(manager.getEnabled("Walk") || walker.enabled);
        manager.setEnabled("Walk", true);
        // Only the route whose character owns the hit transform stops.
        manager.StopRouteOnHit(car.transform);
        Assert.False(manager.getEnabled("Drive"));
        Assert.True(manager.getEnabled("Walk") && walker.enabled);
    }

    [Fact]
    public void UnknownRouteNameThrowsAndAnUnknownHitStopsNothing()
    {
        FreeRouteRuntimeManager manager = Play(Straight("Roll", "Ball"));
        // No route has this name, so the lookup throws.
        Assert.Throws<KeyNotFoundException>(() => manager.playRoute("FreeRoute_9"));
        // Names are matched case-sensitively: "roll" is not "Roll".
        Assert.Throws<KeyNotFoundException>(() => manager.getMaxSpeed("roll"));
        // A transform that belongs to no route's character stops nothing.
        manager.StopRouteOnHit(new GameObject("Pedestrian").transform);
        Assert.True(manager.getEnabled("Roll"));
        // Lights are the entity's own: a car has them with no car in the scene, an unknown entity has none.
        Assert.True(manager.entityHasLights("Car") && !manager.entityHasLights("Truck"));
        // A character whose object matches no entity is reported, not a crash.
        new FreeRouteCharacter(new GameObject("Car(Clone)").transform, Inspector.Get<FreeRoutesInstaller.FreeRouteSettings>(manager, "_settings"));
        Assert.Equal("Error: character type not found", Debug.Messages.Last());
    }

    [Fact]
    public void SpeedIsCappedAtTheMaxSpeedOfTheNodeItIsOn()
    {
        // The ball accelerates at 4 m/s² up to 5 m/s on node 0, which it reaches at about x = 3.1,
        // then meets a 2 m/s cap from x = 40.
        FreeRouteRuntimeManager manager = Play(Route("Caps", "Ball", false, 0f,
            Node(0, 0f, max: 5f, accel: 4f), Node(1, 40f, max: 2f, accel: 4f), Node(2, 60f, max: 2f, accel: 4f)));
        FreeRouteCharacter ball = Character(manager, "Caps");
        var speeds = new List<(int node, float speed)>();
        for (int frame = 0; frame < 1000; frame++)
        {
            Engine.RunFrame();
            speeds.Add((manager._freeRoutes["Caps"]._currentNode, ball.speed.magnitude));
        }
        // The cap may be overshot by one frame's acceleration only: 5 + 4 × 0.02 = 5.08.
        Assert.True(speeds.Where(s => s.node == 0).Max(s => s.speed) <= 5f + 4f * 0.02f);
        // Above 4.8 shows the cap is actually reached, not just never exceeded.
        Assert.True(speeds.Where(s => s.node == 0).Max(s => s.speed) > 4.8f);
        // On the slower node the speed is brought down at once, then kept at its cap.
        Assert.All(speeds.Where(s => s.node == 1).Skip(1), s => Assert.InRange(s.speed, 1.8f, 2f + 4f * 0.02f));
    }

    [Fact]
    public void BrakingNodeBringsTheCarToRestWithItsBrakeLightsOn()
    {
        // Starts at 8 m/s with no acceleration and a brake intensity of 2, so the car only slows
        // down.
        FreeRouteRuntimeManager manager = Play(Route("Brake", "Car", false, 8f,
            Node(0, 0f, accel: 0f, brake: 2f), Node(1, 150f), Node(2, 170f)));
        FreeRouteCharacter car = Character(manager, "Brake");
        Renderer chassis = car.gameObject.GetComponent<JALTALORTrafficVehicleGraphicsDescriptor>().ChasisRenderer;
        var block = new MaterialPropertyBlock();
        Engine.RunSeconds(1f);
        chassis.GetPropertyBlock(block);
        // The brake lights are read back from the chassis renderer's _Brakes property.
        Assert.Equal(8f, block.GetFloat("_Brakes"));
        // One second of braking at 2 leaves about 8 − 2 = 6 m/s.
        Assert.InRange(car.speed.magnitude, 5.5f, 6.5f);
        Engine.RunSeconds(5f);
        Vector3 restingAt = car.transform.position;
        Engine.RunSeconds(1f);
        // At 2 m/s² the car needs 8 / 2 = 4 s to stop, so it has rested by the sixth second.
        Assert.Equal(0f, car.speed.magnitude);
        Assert.Equal(restingAt, car.transform.position);
        // The stopping distance is 8² / (2 × 2) = 16 m, inside the 12 to 20 m range.
        Assert.InRange(restingAt.x, 12f, 20f);
    }

    [Fact]
    public void ForcedSpeedHoldsWhateverTheAccelerationAndNoBrakeLightsWithoutBraking()
    {
        FreeRouteRuntimeManager manager = Play(Route("Forced", "Car", false, 0f,
            Node(0, 0f, accel: 5f, forced: 3f), Node(1, 30f, accel: 5f), Node(2, 60f, accel: 5f)));
        FreeRouteCharacter car = Character(manager, "Forced");
        for (int frame = 0; frame < 100; frame++)
        {
            Engine.RunFrame();
            // The forced 3 m/s holds from the very first frame, with no ramp despite the
            // acceleration of 5.
            Assert.Equal(3f, car.speed.magnitude, 3);
        }
        var block = new MaterialPropertyBlock();
        car.gameObject.GetComponent<JALTALORTrafficVehicleGraphicsDescriptor>().ChasisRenderer.GetPropertyBlock(block);
        // Holding a forced speed is not braking, so the brake lights stay off.
        Assert.Equal(0f, block.GetFloat("_Brakes"));
        Engine.RunSeconds(10f);
        // At 3 m/s the car covers node 0's 30 m in about 10 of the 12 seconds.
        Assert.Equal(1, manager._freeRoutes["Forced"]._currentNode);
        // Node 1 forces nothing, so acceleration 5 lifts the speed past 5 m/s within about half a
        // second.
        Assert.True(car.speed.magnitude > 5f);
    }

    [Fact]
    public void BackwardsNodeTurnsTheCharacterToMoveBackwards()
    {
        FreeRouteRuntimeManager manager = Play(Route("Reverse", "Car", false, 0f,
            Node(0, 0f, max: 4f), Node(1, 20f, max: 4f, backwards: true), Node(2, 40f, max: 4f, backwards: true), Node(3, 60f, max: 4f)));
        FreeRouteController route = manager._freeRoutes["Reverse"];
        Transform car = route._character.transform;
        var facing = new List<(int node, float dot)>();
        // The loop ends early once the route stops playing at its end.
        for (int frame = 0; frame < 1000 && route.playRoute; frame++)
        {
            Vector3 before = car.position;
            Engine.RunFrame();
            Vector3 moved = car.position - before;
            // Frames that move less than 1 cm are skipped, so stopped frames give no facing.
            if (moved.magnitude > 0.01f)
            {
                facing.Add((route._currentNode, Vector3.Dot(car.forward, moved.normalized)));
                // getBackwards is true exactly while the route is on node 1 or 2.
                Assert.Equal(route._currentNode is 1 or 2, manager.getBackwards("Reverse"));
            }
        }
        // Skip(5) lets the first frames on a node pass while the character turns. A dot product
        // above 0.9 means it faces its motion, and below -0.9 means it faces away.
        Assert.All(facing.Where(f => f.node == 0).Skip(5), f => Assert.True(f.dot > 0.9f));
        Assert.All(facing.Where(f => f.node == 1).Skip(5), f => Assert.True(f.dot < -0.9f));
        // Node 2 is only checked to be reached while moving.
        Assert.Contains(facing, f => f.node == 2);
    }

    [Fact]
    public void LoopRestartsFromTheStartWhileNoLoopStopsAtTheEnd()
    {
        // Both balls run at a steady 10 m/s over 60 m; only the loop flag differs.
        FreeRouteRuntimeManager manager = Play(Straight("Once", "Ball", initialSpeed: 10f, max: 10f, accel: 0f),
            Straight("Again", "Ball", loop: true, initialSpeed: 10f, max: 10f, accel: 0f));
        Transform once = Character(manager, "Once").transform, again = Character(manager, "Again").transform;
        Engine.RunSeconds(5.5f);
        Assert.True(manager.getEnabled("Once"));
        Assert.True(again.position.x > 50f);
        Engine.RunSeconds(1f);
        // By 6.5 s the ball has gone about 65 m, more than the route's 60 m. The ball without the
        // loop has stopped, and exactly at x = 60.
        Assert.False(manager.getEnabled("Once"));
        Assert.Equal(60f, once.position.x, 2);
        Assert.True(manager.getEnabled("Again"));
        // The looping ball has wrapped back and is within its first 10 m.
        Assert.InRange(again.position.x, 0f, 10f);
    }

    [Fact]
    public void CurrentNodeFollowsTheCharacterAcrossNodeBoundariesToTheEnd()
    {
        // The slow pedestrian covers 12 m at 1.5 m/s in about 8 s, well before the ball's 60 m at
        // 5 m/s, which takes about 12 s.
        FreeRouteRuntimeManager manager = Play(Straight("Nodes", "Ball", initialSpeed: 5f, max: 5f, accel: 0f),
            Route("Slow", "Pedestrian", false, 0f, Node(0, 0f, 50f, max: 1.5f), Node(1, 6f, 50f, max: 1.5f), Node(2, 12f, 50f, max: 1.5f)));
        FreeRouteController route = manager._freeRoutes["Nodes"];
        var changes = new List<(int node, float x)>();
        int last = -1;
        for (int frame = 0; frame < 2000 && route.playRoute; frame++)
        {
            Engine.RunFrame();
            // The x position is recorded only when the node index changes.
            if (route._currentNode != last)
            {
                last = route._currentNode;
                changes.Add((last, route._character.transform.position.x));
            }
        }
        // The ball starts 3 m behind the first node, so it counts each node a little early; past the
        // end of its distance the route stays on its last node rather than wrapping to the first.
        Assert.Equal(new[] { 0, 1, 2 }, changes.Select(c => c.node));
        // The switch comes a little before the node at x = 20, and never later than x = 20.5.
        Assert.InRange(changes[1].x, 16f, 20.5f);
        Assert.InRange(changes[2].x, 36f, 40.5f);
        Assert.Equal(60f, route._character.transform.position.x, 2);
        // So does a slow pedestrian, whose frames seldom turn it.
        Assert.Equal((false, 1), (manager.getEnabled("Slow"), manager._freeRoutes["Slow"]._currentNode));
    }
}
