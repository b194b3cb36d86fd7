/*
 * Drives the free-route editor through a scene built from a new Exercise: routes are made from
 * ground clicks, nodes and lines are clicked, dialog and panel buttons are pressed, and engine
 * frames are run. Each test builds its scene through Editor, which resets the shared static engine
 * world first. Routes come from the four Clicks, or from copies of them shifted along z by Offset,
 * so several routes lie side by side. A route's drawn line is read from the manager's line
 * renderers, looked up by route id. The assertions check node ids, names, settings, edit states,
 * written scripts and saved-and-reloaded exercises.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using RouteCreator;
using TellaDor.Contexts.Controllers;
using TrainingManager;
using UnityEngine;
using Xunit;

/// <summary>
/// The free-route editor through the example's editor scene: routes made by clicks on the
/// ground, nodes and lines clicked as Unity's event system would, the dialog's buttons pressed.
/// </summary>
public class FreeRouteEditorTests
{
    /// <summary>
    /// Four ground points giving three segments: 20 m along x, then 20 m along x while z rises by
    /// 10, then 20 m along x. The line at (30, 0, 5) lies between Clicks[1] and Clicks[2], which
    /// several tests use to insert a node at index 2.
    /// </summary>
    private static readonly Vector3[] Clicks =
    {
        new Vector3(0f, 0f, 0f), new Vector3(20f, 0f, 0f), new Vector3(40f, 0f, 10f), new Vector3(60f, 0f, 10f)
    };

    /// <summary>
    /// Engine.Reset runs before Build so that each scene is built in a freshly reset static world,
    /// as FindObjectOfType counts and Debug.Messages checks below expect.
    /// </summary>
    private static FreeRouteEditorScene Editor()
    {
        Engine.Reset();
        return FreeRouteEditorScene.Build(new Exercise());
    }

    /// <summary>
    /// Shifts every click by z to give a parallel route. Offset(30f) puts the nodes at z 30 to 40,
    /// apart from a route on Clicks at z 0 to 10.
    /// </summary>
    private static Vector3[] Offset(float z)
    {
        return Clicks.Select(click => click + new Vector3(0f, 0f, z)).ToArray();
    }

    /// <summary>
    /// Looks the renderer up by routeData.id in the manager's _lineRenderers and returns the Unity
    /// LineRenderer inside it.
    /// </summary>
    private static LineRenderer Line(FreeRouteEditorScene scene, FreeRouteController route)
    {
        return scene.Manager._lineRenderers[route.routeData.id]._unityEngineLineRender;
    }

    /// <summary>The line's point nearest to a point, as a click on the line hits it.</summary>
    private static Vector3 OnLine(FreeRouteEditorScene scene, FreeRouteController route, Vector3 near)
    {
        // Orders every position of the line by distance to near and takes the first. The result is
        // always one of the line's own vertices, so a node inserted there can be compared for
        // exact equality with it.
        LineRenderer line = Line(scene, route);
        return Enumerable.Range(0, line.positionCount).Select(line.GetPosition).OrderBy(p => Vector3.Distance(p, near)).First();
    }

    /// <summary>
    /// The true argument also searches inactive children, so the Image is found even when it is
    /// hidden.
    /// </summary>
    private static string Sprite(FreeRouteNode node)
    {
        return node.GetComponentInChildren<UnityEngine.UI.Image>(true).sprite.name;
    }

    [Fact]
    public void ClicksCreateARoute_ClosedWithLineSpritesAndMarkers()
    {
        FreeRouteEditorScene scene = Editor();
        // Sand is ground too: the markers are lifted along its normal.
        GameObject.Find("Ground").layer = LayerMask.NameToLayer("P_SandTerrain");

        // Four clicks are enough for CreateRoute to leave creation mode with the route closed and
        // no route left in edit mode.
        FreeRouteController route = scene.CreateRoute(Clicks);

        Assert.Same(route, scene.GlobalService.Exercise.TrainingManagerExercise.FreeRoutes.Single());
        Assert.Equal(Clicks, route.routeData.nodes.Select(node => node.nodePos));
        Assert.True(route._isClosed);
        Assert.Null(scene.Manager.getUnderEditModeRoute());
        Assert.False(scene.Manager.createFreeRouteNodeOnClick);
        LineRenderer line = Line(scene, route);
        Assert.Equal(Clicks[0], line.GetPosition(0));
        Assert.Equal(Clicks[3], line.GetPosition(line.positionCount - 1));
        // The first and last nodes get their own sprites, and every node between them gets the
        // middle one.
        Assert.Equal(new[] { "initialNormal", "middleNormal", "middleNormal", "finalNormal" }, route.routeData.nodes.Select(Sprite));
        Transform marker = route.routeData.nodes[1].transform.GetChild(0);
        // The ground is flat, so its normal is up: the marker sits 1.1 above the click.
        Assert.Equal(Clicks[1] + Vector3.up * 1.1f, marker.position);
        // Creating a route also creates its character, named Car.
        Assert.Equal("Car", route._character.gameObject.name);
    }

    [Fact]
    public void LeavingCreationWithOneNode_IsRefusedWithThePopup()
    {
        FreeRouteEditorScene scene = Editor();
        scene.Manager.createFreeRouteNodeOnClick = true;
        scene.Manager.createFreeRoute(Clicks[0]);

        // Assigning false is the attempt to leave creation mode. With a single node it is refused:
        // the flag stays true, the popup opens and the route stays open.
        scene.Manager.createFreeRouteNodeOnClick = false;

        Assert.True(scene.Manager.createFreeRouteNodeOnClick);
        Assert.True(scene.Dialog.IsOpen);
        Assert.Contains("NOT ENOUGH NODES", scene.Dialog.Title);
        FreeRouteController route = scene.Manager.getUnderEditModeRoute();
        Assert.False(route._isClosed);

        scene.Dialog.Cancel();
        // After the popup is cancelled, a second node makes leaving creation mode succeed, and
        // that closes the route.
        scene.Manager.createFreeRouteNode(route, Clicks[1]);
        scene.Manager.createFreeRouteNodeOnClick = false;
        Assert.False(scene.Manager.createFreeRouteNodeOnClick);
        Assert.True(route._isClosed);
    }

    [Fact]
    public void ClickOnTheLine_InsertsAPassiveNodeBetweenItsNeighbours_AndRenamesTheNodesAfterIt()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController route = scene.CreateRoute(Clicks);
        route.setMaxSpeed(1, 15f);
        Vector3 point = OnLine(scene, route, new Vector3(30f, 0f, 5f));

        // While an item is selected, a click on the line is ignored and the route keeps its four
        // nodes.
        scene.SceneService.ItemSelected = true;
        scene.ClickLine(route, point);
        Assert.Equal(4, route.routeData.nodes.Count());

        scene.SceneService.ItemSelected = false;
        scene.ClickLine(route, point);

        var nodes = route.routeData.nodes;
        // Inserting at index 2 renumbers the ids 0 to 4, and the nodes after it are renamed with
        // their new ids (tmFreeRouteNode_3 and _4).
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, nodes.Select(node => node.id));
        Assert.Equal("InsertedNode_2_fromRoute_0", nodes[2].name);
        Assert.Equal(point, nodes[2].nodePos);
        Assert.True(nodes[2].isPasiveNode);
        Assert.False(nodes[2].isPartOfLineRenderPath);
        // The 15 given to node 1 before the insert is carried over to the passive node inserted
        // after it.
        Assert.Equal(15f, nodes[2].maxSpeed);
        Assert.Equal(new[] { "tmFreeRouteNode_3_fromRoute_0", "tmFreeRouteNode_4_fromRoute_0" }, new[] { nodes[3].name, nodes[4].name });
        Assert.Equal(Clicks[2], nodes[3].nodePos);
        Assert.True(route._isClosed);
        Assert.False(route.editionStatus);

        // A click right on a node's point of the line, as at either end, lies between no two nodes.
        scene.ClickLine(route, Clicks[1]);
        scene.ClickLine(route, Clicks[3]);
        Assert.Equal(5, nodes.Count());
        Assert.Equal("Error: Neighbor index find in path error", Debug.Messages.Last());
    }

    [Fact]
    public void ClickOnANode_OpensTheEditPanelAtTheCursor_AndADragIsCommittedOnMouseUp()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController route = scene.CreateRoute(Clicks);
        FreeRouteNode node = route.routeData.nodes[2];

        // The panel is 300 by 400. From a cursor at (1800, 200) it opens left and up: 1800 - 300
        // gives 1500, and 200 + 400 gives 600.
        scene.ClickNode(node, new Vector3(1800f, 200f, 0f));

        Assert.Same(node, scene.Manager._selectedNode);
        Assert.False(scene.SceneService.ItemOptionsPanel.activeSelf);
        Assert.False(scene.AddItem.enabled);
        // The 300 x 400 panel would leave the screen to the right and below: it opens on the other sides.
        Assert.Equal(new Vector3(1500f, 600f, 0f), UnityEngine.Object.FindObjectOfType<PanelController>().GetPanelTransform().position);

        Vector3 to = Clicks[2] + new Vector3(0f, 0f, 5f);
        // Mouse down, then a frame with the node moved. While the button is held, nodePos keeps
        // the old point; only the frame after mouse up commits the new position.
        Input.SetMouseButton(0, true);
        Engine.RunFrame();
        node.transform.position = to;
        Engine.RunFrame();
        Assert.Equal(Clicks[2], node.nodePos);
        Input.SetMouseButton(0, false);
        Engine.RunFrame();

        Assert.Equal(to, node.nodePos);
        // After the drag, the link from node 1 back to node 0 is unchanged, and the redrawn line
        // passes through the new point.
        Assert.Same(route.routeData.nodes[0], route.routeData.nodes[1].previousNode());
        LineRenderer line = Line(scene, route);
        Assert.Contains(to, Enumerable.Range(0, line.positionCount).Select(line.GetPosition));

        // Pressing Close ends edit mode, re-enables AddItem and removes the panel. Creating and
        // closing another route shows the editor is back in its normal state.
        GUILayout.Press("Close");
        Engine.RunFrame();
        Assert.Equal((false, true), (route.editionStatus, scene.AddItem.enabled));
        Assert.Null(UnityEngine.Object.FindObjectOfType<PanelController>());
        Assert.True(scene.CreateRoute(Offset(30f))._isClosed);
    }

    [Fact]
    public void EditingTheSelectedNode_SetsItsAndItsRoutesSettings()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController route = scene.CreateRoute(Clicks);
        var manager = scene.Manager;
        // Clicking node 1 selects it, so the manager's setters below act on that node and its
        // route.
        scene.ClickNode(route.routeData.nodes[1], Vector3.zero);

        manager.setMaxSpeed(route, 12f);
        manager.setLights(route, true);
        manager.setInitialSpeed(route, 5f);
        manager.setLoop(route, true);
        manager.setRouteName(route, "Crossing");

        FreeRouteNode node = route.routeData.nodes[1];
        Assert.Equal((12f, true), (node.maxSpeed, node.lights));
        Assert.Equal((5f, true, "Crossing"), (route.routeData.initialSpeed, route.routeData.loop, route.routeData.name));
        // Node 2 is an active node here, so the lights set on node 1 do not reach it.
        Assert.False(route.routeData.nodes[2].lights);

        scene.ClickNode(route.routeData.nodes[2], Vector3.zero);
        // Copies the previous node's settings onto the selected node 2 and marks it passive, while
        // it keeps its own position.
        manager.setSelectedDataAsPreviousNode();
        FreeRouteNode copy = route.routeData.nodes[2];
        Assert.Equal((12f, true, true, Clicks[2]), (copy.maxSpeed, copy.lights, copy.isPasiveNode, copy.nodePos));

        // Deleting node 2 renumbers the ids and renames the last node. Unity's == on the destroyed
        // node compares equal to null, and the line no longer passes through Clicks[2].
        manager.deleteFreeRouteNode(route, copy);
        Assert.Equal(new[] { Clicks[0], Clicks[1], Clicks[3] }, route.routeData.nodes.Select(n => n.nodePos));
        Assert.Equal(new[] { 0, 1, 2 }, route.routeData.nodes.Select(n => n.id));
        Assert.Equal("tmFreeRouteNode_2_fromRoute_0", route.routeData.nodes[2].name);
        Assert.True(copy == null);
        Assert.DoesNotContain(Clicks[2], Enumerable.Range(0, Line(scene, route).positionCount).Select(Line(scene, route).GetPosition));
        scene.ClickNode(route.routeData.nodes[2], Vector3.zero);
        manager.setMaxSpeed(route, 9f);
        Assert.Equal(9f, route.routeData.nodes[2].maxSpeed);

        // The saved XML file is given a unique name from ScriptFolder. After reset and reload, the
        // names survive, and deleteNode(0) on the rebuilt route renumbers its ids to 0 and 1.
        string path = FreeRouteEditorScene.SaveExercise(scene.GlobalService.Exercise, ScriptFolder() + ".xml");
        Engine.Reset();
        FreeRouteController rebuilt = FreeRouteEditorScene.Build(FreeRouteEditorScene.LoadExercise(path)).Manager._freeRoutes.Single();
        Assert.Equal(route.routeData.nodes.Select(n => n.name), rebuilt.routeData.nodes.Select(n => n.name));
        rebuilt.deleteNode(0);
        Assert.Equal(new[] { 0, 1 }, rebuilt.routeData.nodes.Select(n => n.id));
    }

    [Fact]
    public void SettingsOfTheSelectedNode_ReachThePassiveNodesAfterIt_UpToTheNextActiveNode()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController route = scene.CreateRoute(Clicks);
        // Inserts a passive node at index 2. The former node 2 becomes node 3, the next active
        // node after node 1.
        scene.ClickLine(route, OnLine(scene, route, new Vector3(30f, 0f, 5f)));
        var manager = scene.Manager;
        scene.ClickNode(route.routeData.nodes[1], Vector3.zero);

        manager.setMaxSpeed(route, 12f);
        manager.setAcceleration(route, 3f);
        manager.setBrakeIntensity(route, 0.5f);
        manager.setForcedSpeed(route, 7f);
        manager.setForceSpeedBool(route, true);
        manager.setBackwards(route, true);
        manager.setLights(route, true);

        // All seven settings set on node 1 reach the passive node 2 but stop at active node 3.
        // Nodes 0, 3 and 4 keep equal values, which differ from the changed ones.
        var changed = (12f, 3f, 0.5f, 7f, true, true, true);
        var nodes = route.routeData.nodes.Select(n => (n.maxSpeed, n.accelerationInms2, n.brakeIntensity, n.forcedSpeed, n.forceVehicleSpeed, n.backwards, n.lights)).ToArray();
        Assert.Equal(changed, nodes[1]);
        Assert.Equal(changed, nodes[2]);
        Assert.NotEqual(changed, nodes[0]);
        Assert.Equal(nodes[0], nodes[3]);
        Assert.Equal(nodes[0], nodes[4]);
    }

    [Fact]
    public void SetRouteEditMode_WithNoneOneOrTwoRoutesInEditMode()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController a = scene.CreateRoute(Clicks);
        FreeRouteController b = scene.CreateRoute(Offset(30f));

        // Turning edit mode on for a turns it off for b.
        scene.Manager.setRouteEditMode(a, true);
        Assert.Equal((true, false), (a.editionStatus, b.editionStatus));

        a.editionStatus = false;
        b.editionStatus = true;
        // Turning a off while b is in edit mode leaves b in edit mode.
        scene.Manager.setRouteEditMode(a, false);
        Assert.Equal((false, true), (a.editionStatus, b.editionStatus));

        scene.Manager.setRouteEditMode(a, true);
        Assert.Equal((true, false), (a.editionStatus, b.editionStatus));

        b.editionStatus = true;
        // With both routes forced into edit mode, turning a off changes neither and logs that only
        // one route can be edited at a time.
        scene.Manager.setRouteEditMode(a, false);
        Assert.Equal((true, true), (a.editionStatus, b.editionStatus));
        Assert.Contains("Only one route can be edited at a time", Debug.Messages.Last());
    }

    [Fact]
    public void DeletingARoute_AfterConfirming_RemovesItsCharacterNodesAndLineOnly()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController a = scene.CreateRoute(Clicks);
        FreeRouteController b = scene.CreateRoute(Offset(30f));
        GameObject aLine = Line(scene, a).gameObject;

        // Deletion first opens a confirmation dialog, and cancelling keeps both routes.
        scene.Manager.deleteFreeRoute(a);
        Assert.Equal("Confirmation window", scene.Dialog.Title);
        scene.Dialog.Cancel();
        Assert.Equal(2, scene.Manager._freeRoutes.Count);

        // Route a is given a script entry before its confirmed deletion. After a frame and a save,
        // only b's route, line, four nodes and one line renderer are left, and a's line and
        // character compare equal to null.
        scene.Manager.routeIdsWithMojoScripts[a.routeData.id] = "a";
        scene.Manager.deleteFreeRoute(a);
        scene.Dialog.Confirm();
        Engine.RunFrame();
        scene.Manager.SaveFreeRouteScripts();

        Assert.Same(b, scene.GlobalService.Exercise.TrainingManagerExercise.FreeRoutes.Single());
        Assert.Equal(new[] { b.routeData.id }, scene.Manager._lineRenderers.Keys);
        Assert.True(aLine == null);
        Assert.True(a._character.gameObject == null);
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<FreeRouteNode>().Length);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<FreeRouteLineRenderer>());
    }

    private static string ScriptFolder()
    {
        // The GUID in "N" format has no hyphens, so each call gives a new folder name under the
        // test's base directory. With ".xml" added, it also serves as a file path.
        return Path.Combine(AppContext.BaseDirectory, "FreeRouteEditorTests_" + Guid.NewGuid().ToString("N"));
    }

    [Fact]
    public void SavingScripts_WritesARoutesScript_AndAddsItToTheExerciseOnce()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController route = scene.CreateRoute(Clicks);
        string folder = ScriptFolder();
        route.routeData.Scripts.Add(new TMScript { Folder = folder, FileName = "route.mojo" });
        scene.Manager.routeIdsWithMojoScripts[route.routeData.id] = "FreeRoute.Play(\"FreeRoute_0\")";

        // Saving twice writes the script text from routeIdsWithMojoScripts to the route's file,
        // yet adds one RuntimeScripts entry, not two.
        scene.Manager.SaveFreeRouteScripts();
        scene.Manager.SaveFreeRouteScripts();

        Assert.Equal("FreeRoute.Play(\"FreeRoute_0\")", File.ReadAllText(Path.Combine(folder, "route.mojo")));
        Assert.Equal("route.mojo", scene.GlobalService.Exercise.TrainingManagerExercise.RuntimeScripts.Single().FileName);
    }

    [Fact]
    public void SavingScripts_DropsRoutesThatNoLongerHaveScripts()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController a = scene.CreateRoute(Clicks);
        FreeRouteController b = scene.CreateRoute(Offset(30f));
        string folder = ScriptFolder();
        a.routeData.Scripts.Add(new TMScript { Folder = folder, FileName = "a.mojo" });
        // Route b has script text but no TMScript in its Scripts. Saving drops b's entry from
        // routeIdsWithMojoScripts and writes only a.mojo.
        scene.Manager.routeIdsWithMojoScripts[a.routeData.id] = "a";
        scene.Manager.routeIdsWithMojoScripts[b.routeData.id] = "b";

        scene.Manager.SaveFreeRouteScripts();

        Assert.Equal(new[] { a.routeData.id }, scene.Manager.routeIdsWithMojoScripts.Keys);
        Assert.Equal(new[] { "a.mojo" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        Assert.Single(scene.GlobalService.Exercise.TrainingManagerExercise.RuntimeScripts);
    }

    [Fact]
    public void ASavedExercise_IsRebuiltInTheEditor()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController route = scene.CreateRoute(Clicks);
        scene.ClickLine(route, OnLine(scene, route, new Vector3(30f, 0f, 5f)));
        // A changed max speed, an inserted passive node and the route's end point are all checked
        // after the save and reload below.
        route.setMaxSpeed(1, 12f);
        string[] names = route.routeData.nodes.Select(node => node.name).ToArray();
        Vector3[] positions = route.routeData.nodes.Select(node => node.nodePos).ToArray();
        string path = FreeRouteEditorScene.SaveExercise(scene.GlobalService.Exercise, ScriptFolder() + ".xml");

        Engine.Reset();
        scene = FreeRouteEditorScene.Build(FreeRouteEditorScene.LoadExercise(path));

        FreeRouteController rebuilt = scene.Manager._freeRoutes.Single();
        Assert.Equal(names, rebuilt.routeData.nodes.Select(node => node.name));
        Assert.Equal(positions, rebuilt.routeData.nodes.Select(node => node.nodePos));
        Assert.Equal(12f, rebuilt.routeData.nodes[1].maxSpeed);
        Assert.True(rebuilt.routeData.nodes[2].isPasiveNode);
        Assert.True(rebuilt._isClosed);
        Assert.False(rebuilt.editionStatus);
        Assert.Equal("Car", rebuilt._character.gameObject.name);
        Assert.Equal(Clicks[3], Line(scene, rebuilt).GetPosition(Line(scene, rebuilt).positionCount - 1));
    }

    [Fact]
    public void PlayingAllRoutes_MovesEachCharacterAlongItsRoute()
    {
        FreeRouteEditorScene scene = Editor();
        FreeRouteController a = scene.CreateRoute(Clicks);
        FreeRouteController b = scene.CreateRoute(Offset(30f));

        // After two seconds each character has an x between 2 and 20, still on the first segment,
        // where z is constant. Its z is within 2 of the route's first node, which tells route b's
        // character from route a's, 30 apart.
        scene.Manager.setAllFreeRoutesReady();
        Engine.RunSeconds(2f);

        Assert.All(new[] { a, b }, route =>
        {
            Assert.True(route.playRoute);
            Assert.InRange(route._character.transform.position.x, 2f, 20f);
            Assert.InRange(route._character.transform.position.z - route.routeData.nodes[0].nodePos.z, -2f, 2f);
        });
    }

    [Fact]
    public void ARouteIdOfTenOrMore_IsFoundFromItsLine()
    {
        FreeRouteEditorScene scene = Editor();
        // Eleven routes 15 m apart along z give ids 0 to 10. Route 10 lies at z 150 to 160, so
        // (30, 0, 155) is on its line.
        FreeRouteController[] routes = Enumerable.Range(0, 11).Select(i => scene.CreateRoute(Offset(15f * i))).ToArray();
        FreeRouteController route = routes[10];
        Assert.Equal(10, route.routeData.id);

        // Only route 10 gains a node, and routes 0 to 9 keep four each, so a two-digit id is
        // matched to the right route from its line.
        scene.ClickLine(route, OnLine(scene, route, new Vector3(30f, 0f, 155f)));

        Assert.Equal(5, route.routeData.nodes.Count());
        Assert.All(routes.Take(10), other => Assert.Equal(4, other.routeData.nodes.Count()));
    }
}
