/*
 * Drives a lane network's route creator as a user would: clicking markers grows a tree of nodes,
 * and a confirm dialog cuts or removes lanes. An edit panel then opens over the finished route.
 * Each test gets a freshly built scene, because xUnit constructs the class anew for each test.
 * After every click a frame is run, and the tests compare the tree's names, the markers' sprites,
 * the route's points and the open panels.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using RouteCreator;
using RouteCreator.UI;
using TrainingManager;
using UnityEngine;
using Xunit;

public class RouteCreatorTests
{
    private readonly RouteCreatorScene.Scene scene;

    /// <summary>
    /// xUnit runs this before every test, so each one starts from a reset engine and a new scene.
    /// </summary>
    public RouteCreatorTests()
    {
        Engine.Reset();
        scene = RouteCreatorScene.Build();
        Engine.RunFrame();
    }

    /// <summary>Clicks a marker as the user does, then lets the frame end.</summary>
    private static void Click(string marker)
    {
        RouteCreatorScene.Click(marker);
        Engine.RunFrame();
    }

    /// <summary>Start on lane 0's second point, take the connector into lane 1, cut at its point 2.</summary>
    private void MakeRoute()
    {
        Click("Leaf: Lane: 0 Point: 1");
        Click("AlignLeaf: Lane: 1 Point: 0");
        Click("Leaf: Lane: 1 Point: 2");
        // Cutting at a point asks first; the dialog must show this subtitle before it is
        // confirmed.
        Assert.Equal("locution_1700", scene.Dialog.Subtitle);
        scene.Dialog.Confirm();
        Engine.RunFrame();
    }

    private static EditRoutePanelController[] Panels()
    {
        // Finds every live edit panel; a closed panel is gone only after the next frame.
        return Object.FindObjectsOfType<EditRoutePanelController>();
    }

    /// <summary>The tree's nodes by name, indented by depth; a marker with its sprite.</summary>
    private static List<string> Tree(Node node, string indent = "")
    {
        // Depth-first and in child order, so two trees with the same shape give equal lists. Each
        // level adds two spaces, so four spaces mean depth 2.
        var names = new List<string> { indent + node.name };
        if (node is Leaf)
        {
            names[0] += " [" + Inspector.Get<LeafUI>(node, "ui").sprite.name + "]";
        }
        foreach (Transform child in node.transform)
        {
            // Children without a Node component are skipped, together with everything under them.
            Node childNode = child.GetComponent<Node>();
            if (childNode != null)
            {
                names.AddRange(Tree(childNode, indent + "  "));
            }
        }
        return names;
    }

    private List<string> RoutePoints()
    {
        return scene.Route.Select(p => p.laneId + ":" + p.pointId + " " + p.position).ToList();
    }

    [Fact]
    public void RouteAcrossTwoLanesIsCutAtAMiddlePointOpensTheEditPanelAndIsRebuilt()
    {
        MakeRoute();

        // Lane 0's points 1 to 3 come first, then the connector with lane id -1, then lane 1's
        // points 0 to 2: nine points.
        Assert.Equal(new[] { "0:1", "0:2", "0:3", "-1:0", "-1:1", "-1:2", "1:0", "1:1", "1:2" },
            scene.Route.Select(p => p.laneId + ":" + p.pointId));
        Assert.Equal(new Vector3(10f, 0f, 0f), scene.Route[0].position);
        Assert.Equal(new Vector3(35f, 0f, 5f), scene.Route[4].position);
        Assert.Equal(new Vector3(40f, 0f, 30f), scene.Route[8].position);
        EditRoutePanelController panel = Panels().Single();
        Assert.True(panel.IsOpen);
        Assert.NotNull(panel.Editor);
        // The keyboard map is off while the panel is open and back on once it closes.
        Assert.False(panel.KeyboardMapEnabled);

        panel.Close();
        Assert.True(panel.KeyboardMapEnabled);
        Engine.RunFrame();
        Assert.Empty(Panels());

        List<string> tree = Tree(scene.Root);
        Assert.Contains("    LastPoint: Lane: 0 Point: -1", tree);
        Assert.Contains("      LaneFromNode: Lane: 1 Point: 0", tree);
        // Destroying the root removes its markers too, yet the route's nine points survive.
        Object.Destroy(scene.Root.gameObject);
        Engine.RunFrame();
        Assert.Empty(Object.FindObjectsOfType<LeafUI>());

        // A new root rebuilt from the route must give back the same names, depths and sprites.
        RootNode rebuilt = scene.Solver.Create<RootNode>(null);
        rebuilt.Rebuild();
        Engine.RunFrame();
        Assert.Equal(tree, Tree(rebuilt));
        Assert.Equal(9, scene.Route.Count);
    }

    [Fact]
    public void NearestPointOfTheRoute()
    {
        MakeRoute();

        var nearest = new NNRoute(scene.Route);
        nearest.FindNearest(new Vector3(43f, 0f, 21f));

        // The point nearest (43, 0, 21) is the eighth, lane 1's point 1.
        Assert.Equal(7, nearest.Index);
        Assert.Same(scene.Route[7], nearest.NearestPoint);
        Assert.Equal(1, nearest.NearestPoint.laneId);
        Assert.Equal(1, nearest.NearestPoint.pointId);
        // √10 ≈ 3.1623, the straight-line distance, compared to four decimals.
        Assert.Equal(Mathf.Sqrt(10f), nearest.Distance, 4);
    }

    [Fact]
    public void CancelledPopupChangesNothing()
    {
        MakeRoute();
        Panels().Single().Close();
        Engine.RunFrame();
        List<string> tree = Tree(scene.Root);
        List<string> route = RoutePoints();

        Click("Leaf: Lane: 0 Point: 2");
        Assert.True(scene.Dialog.IsOpen);
        // While the dialog is open, its popup node sits in the tree.
        Assert.Contains(Tree(scene.Root), n => n.Contains("ConfirmPopup"));
        scene.Dialog.Cancel();
        Engine.RunFrame();

        Assert.False(scene.Dialog.IsOpen);
        // After cancelling, the tree, the route and the panels all equal the snapshots taken
        // before the click.
        Assert.Equal(tree, Tree(scene.Root));
        Assert.Equal(route, RoutePoints());
        Assert.Empty(Panels());
    }

    [Fact]
    public void RemovingALaneAfterConfirmingOffersTheConnectorsAgain()
    {
        Click("Leaf: Lane: 0 Point: 1");
        Click("AlignLeaf: Lane: 1 Point: 0");
        // The marker is looked up afresh on each call, so it finds whatever marker bears that name
        // at the time.
        LeafUI endMarker() => Object.FindObjectsOfType<LeafUI>().Single(ui => ui.name == "Leaf: Lane: 0 Point: 3");
        Assert.Equal("RemoveNode", endMarker().sprite.name);

        Click("Leaf: Lane: 0 Point: 3");
        // A different subtitle from the cut's: this dialog removes the lane taken after this
        // point.
        Assert.Equal("locution_1699", scene.Dialog.Subtitle);
        scene.Dialog.Confirm();
        Engine.RunFrame();

        List<string> tree = Tree(scene.Root);
        Assert.DoesNotContain(tree, n => n.Contains("LaneFromNode: Lane: 1"));
        // With lane 1 gone, both connectors are offered again from lane 0's end.
        Assert.Contains("        LaneWithOnlyStartNode: Lane: 1 Point: -1", tree);
        Assert.Contains("        LaneWithOnlyStartNode: Lane: 2 Point: -1", tree);
        Assert.Equal("LastNode", endMarker().sprite.name);
        Click("AlignLeaf: Lane: 2 Point: 0");
        Assert.Contains("      LaneFromNode: Lane: 2 Point: 0", Tree(scene.Root));
    }

    [Fact]
    public void ConnectorBackToALaneAlreadyOnThePathIsNotOffered()
    {
        Click("Leaf: Lane: 0 Point: 1");
        Click("AlignLeaf: Lane: 1 Point: 0");

        // Lane 1 leads into lanes 2 and 0; lane 0 is where the route starts.
        List<string> offered = Tree(scene.Root).Where(n => n.Contains("LaneWithOnlyStartNode")).ToList();
        // Only lane 2 is offered, because lane 0 is already on the path.
        Assert.Equal(new[] { "LaneWithOnlyStartNode: Lane: 2 Point: -1" }, offered.Select(n => n.Trim()));
        Assert.DoesNotContain(Object.FindObjectsOfType<LeafUI>(), ui => ui.name == "AlignLeaf: Lane: 0 Point: 0");
    }

    [Fact]
    public void ClicksWhileADevelopPanelIsOpenAreIgnored()
    {
        scene.DevelopPanel.SetActive(true);
        Click("Leaf: Lane: 0 Point: 1");
        // With the develop panel active, the click leaves only the all-lanes node under the root.
        Assert.Contains("  AllLanes: Lane: -1 Point: -1", Tree(scene.Root));
        Assert.DoesNotContain(Tree(scene.Root), n => n.Contains("LaneFromNode"));

        scene.DevelopPanel.SetActive(false);
        Click("Leaf: Lane: 0 Point: 1");
        Assert.Contains("  LaneFromNode: Lane: 0 Point: 1", Tree(scene.Root));
    }
}
