using System.Collections.Generic;
using System.IO;
using System.Linq;
using RouteCreator;
using RouteCreator.UI;
using TellaDor;
using TellaDor.Management;
using TrainingManager;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Example
{
    /// <summary>
    /// The lane route creator's scene: a small lane network, the node prefabs with their serialized
    /// fields wired and blank sprites, the canvas, the runtime dialog and menu. The route creator
    /// starts with a route, its editor and the lanes, offering every lane.
    /// </summary>
    public static class RouteCreatorScene
    {
        public class Scene
        {
            public RootNode Root;
            public Route Route;
            public TSLaneInfo[] Lanes;
            public DependencySolver Solver;
            public TMRuntimeDialog Dialog;
            public GameObject DevelopPanel;
        }

        /// <summary>The route's owner hands in its editor; the editor asks nothing of it.</summary>
        private class RouteEditor : IRouteEditor
        {
        }

        public static Scene Build()
        {
            var container = new DiContainer();
            var dialog = new GameObject("TMRuntimeDialog").AddComponent<TMRuntimeDialog>();
            var developPanel = new GameObject("DevelopPanel");
            developPanel.SetActive(false);
            var menu = new GameObject("TMRuntimeMenu").AddComponent<TMRuntimeMenu>();
            Inspector.Set(menu, "developPanels", new[] { developPanel });
            container.BindInstance(dialog);
            container.BindInstance(menu);
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();

            TSLaneInfo[] lanes = BuildLanes();
            var route = new Route();
            var solver = new DependencySolver(container, route, new RouteEditor(), lanes, canvas, BuildPrefabs());
            var root = solver.Create<RootNode>(null);
            root.Expand();
            return new Scene
            {
                Root = root, Route = route, Lanes = lanes, Solver = solver, Dialog = dialog,
                DevelopPanel = developPanel,
            };
        }

        /// <summary>
        /// The user's session: a start point on lane 0, the connector into lane 2, that lane removed
        /// after confirming, the connector into lane 1 and a cut at its middle point after
        /// confirming; the tree rebuilt from the route; the nearest route point to a place beside
        /// the road.
        /// </summary>
        public static Scene Run(TextWriter log)
        {
            Scene scene = Build();
            Engine.RunFrame();
            log.WriteLine("Route creator: " + Object.FindObjectsOfType<LeafUI>().Length + " lane markers offered");
            foreach (string marker in new[]
            {
                "Leaf: Lane: 0 Point: 1", "AlignLeaf: Lane: 2 Point: 0", "Leaf: Lane: 0 Point: 3", "OK",
                "AlignLeaf: Lane: 1 Point: 0", "Leaf: Lane: 1 Point: 2", "OK",
            })
            {
                log.WriteLine("  click " + marker);
                if (marker == "OK")
                {
                    log.WriteLine("    dialog: " + string.Join(" | ", GUILayout.Drawn));
                    GUILayout.Press(marker);
                }
                else
                {
                    Click(marker);
                }
                Engine.RunFrame();
                log.WriteLine("    " + Object.FindObjectsOfType<LeafUI>().Length + " markers");
            }
            Engine.RunFrame();
            log.WriteLine("  drawn: " + string.Join(" | ", GUILayout.Drawn));
            log.WriteLine("  route: " + string.Join(" ", scene.Route.Select(p => p.laneId + ":" + p.pointId)));
            GUILayout.Press("Close");
            Engine.RunFrame();

            Object.Destroy(scene.Root.gameObject);
            Engine.RunFrame();
            scene.Root = scene.Solver.Create<RootNode>(null);
            scene.Root.Rebuild();
            Engine.RunFrame();
            log.WriteLine("  rebuilt from the route: " + Object.FindObjectsOfType<LeafUI>().Length + " markers");

            var nearest = new NNRoute(scene.Route);
            nearest.FindNearest(new Vector3(43f, 0f, 21f));
            log.WriteLine("  nearest to (43, 0, 21): point " + nearest.Index + " = lane " + nearest.NearestPoint.laneId
                + " point " + nearest.NearestPoint.pointId + ", " + nearest.Distance.ToString("0.00") + " m away");
            return scene;
        }

        /// <summary>What Unity's event system does when the marker with this name is clicked.</summary>
        public static void Click(string marker)
        {
            Object.FindObjectsOfType<LeafUI>().First(ui => ui.name == marker).HandleUIButtonClick();
        }

        /// <summary>
        /// Lane 0 runs east to a junction; lane 1 turns north from it, lane 2 south. Lane 0 leads
        /// into lanes 1 and 2, lane 1 into lanes 2 and 0, lane 2 into lane 0.
        /// </summary>
        private static TSLaneInfo[] BuildLanes()
        {
            TSLaneInfo[] lanes =
            {
                Lane(Enumerable.Range(0, 4).Select(i => new Vector3(10f * i, 0f, 0f))),
                Lane(Enumerable.Range(1, 4).Select(i => new Vector3(40f, 0f, 10f * i))),
                Lane(Enumerable.Range(1, 4).Select(i => new Vector3(40f, 0f, -10f * i))),
            };
            Connect(lanes, 0, 1, 2);
            Connect(lanes, 1, 2, 0);
            Connect(lanes, 2, 0);
            return lanes;
        }

        private static TSLaneInfo Lane(IEnumerable<Vector3> points)
        {
            return new TSLaneInfo { points = points.Select(p => new TSPoints { point = p }).ToArray() };
        }

        /// <summary>Each connector runs from the lane's end, through the middle, to the next lane's start.</summary>
        private static void Connect(TSLaneInfo[] lanes, int from, params int[] nextLanes)
        {
            Vector3 start = lanes[from].points.Last().point;
            lanes[from].connectors = nextLanes.Select(next =>
            {
                Vector3 end = lanes[next].points[0].point;
                return new TSLaneConnector
                {
                    nextLane = next,
                    points = new[] { start, (start + end) * 0.5f, end }.Select(p => new TSPoints { point = p }).ToArray(),
                };
            }).ToArray();
        }

        /// <summary>
        /// One prefab per node type. Prefabs are assets: they wait under an inactive holder, and only
        /// their clones run.
        /// </summary>
        private static IEnumerable<Node> BuildPrefabs()
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);

            var leaf = Prefab<Leaf>(holder, "Leaf");
            AddMarker(leaf, "Leaf");
            var alignLeaf = Prefab<AlignLeaf>(holder, "AlignLeaf");
            AddMarker(alignLeaf, "AlignLeaf");

            var laneFromNode = Prefab<LaneFromNode>(holder, "LaneFromNode");
            Inspector.Set(laneFromNode, "lineRenderer", laneFromNode.gameObject.AddComponent<LineRenderer>());
            Inspector.Set(laneFromNode, "firstNodeSprite", Sprite.Create("FirstNode"));
            Inspector.Set(laneFromNode, "middleNodeSprite", Sprite.Create("MiddleNode"));

            var lastPoint = Prefab<LastPoint>(holder, "LastPoint");
            Inspector.Set(lastPoint, "lastNodeSprite", Sprite.Create("LastNode"));
            Inspector.Set(lastPoint, "removeNodeSprite", Sprite.Create("RemoveNode"));

            var confirmPopup = Prefab<ConfirmPopup>(holder, "ConfirmPopup");
            var confirmUI = Child(confirmPopup, "ConfirmPopupUI").AddComponent<ConfirmPopupUI>();
            Inspector.Set(confirmUI, "node", confirmPopup);
            Inspector.Set(confirmUI, "title", "Route");
            Inspector.Set(confirmUI, "content", "");

            var editRoutePopup = Prefab<EditRoutePopup>(holder, "EditRoutePopup");
            var editUI = Child(editRoutePopup, "EditRoutePopupUI").AddComponent<EditRoutePopupUI>();
            var panel = Child(editUI, "EditRoutePanel").AddComponent<EditRoutePanelController>();
            Inspector.Set(editUI, "node", editRoutePopup);
            Inspector.Set(editUI, "panel", panel);
            Inspector.Set(panel, "onClose", Event(editUI.Close));

            return new Node[]
            {
                Prefab<RootNode>(holder, "Root"), Prefab<AllLanes>(holder, "AllLanes"), Prefab<Lane>(holder, "Lane"),
                leaf, alignLeaf, laneFromNode, lastPoint, Prefab<Connectors>(holder, "Connectors"),
                Prefab<LaneWithOnlyStartNode>(holder, "LaneWithOnlyStartNode"), confirmPopup, editRoutePopup,
            };
        }

        private static T Prefab<T>(GameObject holder, string prefix) where T : Node
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(holder.transform);
            var node = go.AddComponent<T>();
            Inspector.Set(node, "prefix", prefix);
            return node;
        }

        private static GameObject Child(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>The marker's UI: a blank image whose click reaches the leaf.</summary>
        private static void AddMarker(Leaf leaf, string spriteName)
        {
            GameObject go = Child(leaf, "LeafUI");
            var ui = go.AddComponent<LeafUI>();
            ui.image = go.AddComponent<Image>();
            ui.sprite = ui.normal = Sprite.Create(spriteName);
            ui.hover = Sprite.Create(spriteName + "Hover");
            Inspector.Set(ui, "onClick", Event(leaf.OnClick));
            Inspector.Set(leaf, "ui", ui);
        }

        private static UnityEvent Event(UnityAction call)
        {
            var unityEvent = new UnityEvent();
            UnityEventTools.AddPersistentListener(unityEvent, call);
            return unityEvent;
        }
    }
}
