using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Host;
using RouteCreator;
using TellaDor;
using TellaDor.Contexts.Controllers;
using TellaDor.Services;
using TellaDor.Services.TrainingManager;
using TellaDor.SimulatorModes;
using TrainingManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Example
{
    /// <summary>
    /// The free-route editor: the training manager's editor scene in training-manager mode, with the
    /// editor camera started and the free-route manager bound with the editor's global and scene
    /// services. The user's clicks are the handlers Unity's event system would call; Input holds the
    /// mouse. Arguments: editor.
    /// </summary>
    public class FreeRouteEditorScene
    {
        public TrainingManagerEditorFreeRouteManager Manager;
        public TrainingManagerEditorGlobalService GlobalService;
        public TrainingManagerEditorSceneService SceneService;
        public TMRuntimeDialog Dialog;
        public AddItemController AddItem;
        public TrainingManagerEditorCameraService EditorCamera;

        /// <summary>
        /// Builds the editor scene around the exercise and starts it: the container runs the installer
        /// and the manager's Initialize, then the editor camera and the manager start in the scene
        /// (the exercise's saved routes are rebuilt).
        /// </summary>
        public static FreeRouteEditorScene Build(Exercise exercise)
        {
            var scene = new FreeRouteEditorScene();
            var container = new DiContainer();
            FreeRoutesInstaller installer = FreeRouteScene.BuildCommon(container, Mode.TrainingManager);

            ServicesScene.BindEditorCamera(container, new VegetationService());

            scene.GlobalService = new TrainingManagerEditorGlobalService { Exercise = exercise };
            scene.SceneService = new TrainingManagerEditorSceneService { ItemOptionsPanel = new GameObject("ItemOptionsPanel") };
            container.Bind<ITrainingManagerEditorGlobalService>().FromInstance(scene.GlobalService);
            container.Bind<ITrainingManagerEditorSceneService>().FromInstance(scene.SceneService);
            container.BindInstance(scene.Dialog = new GameObject("TMRuntimeDialog").AddComponent<TMRuntimeDialog>());
            container.BindInstance(scene.AddItem = new GameObject("AddItemPanel").AddComponent<AddItemController>());

            scene.Manager = new GameObject("FreeRouteManager").AddComponent<TrainingManagerEditorFreeRouteManager>();
            container.BindInterfacesAndSelfTo<TrainingManagerEditorFreeRouteManager>().FromInstance(scene.Manager);

            SceneContext.Run(container, installer);
            scene.EditorCamera = container.Resolve<TrainingManagerEditorCameraService>();
            scene.EditorCamera.InitializeInScene(new ExerciseConfiguration());
            scene.EditorCamera.Start();
            scene.Manager.InitializeInScene();
            return scene;
        }

        /// <summary>
        /// The node edit canvas: its panel is a rect on the screen.
        /// </summary>
        public static GameObject CanvasPrefab()
        {
            GameObject canvas = new GameObject("EditFreeRoutesCanvas");
            canvas.AddComponent<EditFreeRoutesCanvas>();
            GameObject panel = new GameObject("Panel", typeof(RectTransform));
            panel.transform.SetParent(canvas.transform);
            ((RectTransform)panel.transform).sizeDelta = new Vector2(300f, 400f);
            panel.AddComponent<PanelController>();
            return Engine.MakePrefab(canvas);
        }

        /// <summary>
        /// A route's line: a line renderer and the collider its baked mesh goes into.
        /// </summary>
        public static GameObject LineRendererPrefab()
        {
            GameObject line = new GameObject("FreeRouteLineRenderer");
            FreeRouteLineRenderer lineRenderer = line.AddComponent<FreeRouteLineRenderer>();
            lineRenderer._unityEngineLineRender = line.AddComponent<LineRenderer>();
            lineRenderer._meshCollider = line.AddComponent<MeshCollider>();
            return Engine.MakePrefab(line);
        }

        /// <summary>
        /// What the editor's free-route tool does with the user's clicks on the ground: the first
        /// click creates the route, the next ones add nodes while creating, and leaving creation
        /// closes the route (refused with a popup under two nodes).
        /// </summary>
        public FreeRouteController CreateRoute(params Vector3[] clicks)
        {
            Manager.createFreeRouteNodeOnClick = true;
            Manager.createFreeRoute(clicks[0]);
            FreeRouteController route = Manager.getUnderEditModeRoute();
            foreach (Vector3 click in clicks.Skip(1))
            {
                Manager.createFreeRouteNode(route, click);
            }
            Manager.createFreeRouteNodeOnClick = false;
            return route;
        }

        /// <summary>
        /// A left click on a route's line at a point of it.
        /// </summary>
        public void ClickLine(FreeRouteController route, Vector3 point)
        {
            var eventData = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            eventData.pointerPressRaycast = new RaycastResult { worldPosition = point };
            Manager._lineRenderers[route.routeData.id].OnPointerClick(eventData);
        }

        /// <summary>
        /// A click on a node's marker with the mouse at a screen position.
        /// </summary>
        public void ClickNode(FreeRouteNode node, Vector3 mouse)
        {
            Input.mousePosition = mouse;
            node.OnClick();
        }

        /// <summary>
        /// The selected node dragged to a point: pressed, moved, then released a frame later.
        /// </summary>
        public void DragSelectedNode(Vector3 to)
        {
            Input.SetMouseButton(0, true);
            Engine.RunFrame();
            Manager._selectedNode.transform.position = to;
            Engine.RunFrame();
            Input.SetMouseButton(0, false);
            Engine.RunFrame();
        }

        public static string SaveExercise(Exercise exercise, string path)
        {
            using (FileStream file = File.Create(path))
            {
                new XmlSerializer(typeof(Exercise)).Serialize(file, exercise);
            }
            return path;
        }

        public static Exercise LoadExercise(string path)
        {
            using (FileStream file = File.OpenRead(path))
            {
                return (Exercise)new XmlSerializer(typeof(Exercise)).Deserialize(file);
            }
        }

        private static string Nodes(FreeRouteController route)
        {
            return string.Join(", ", route.routeData.nodes.Select(node => node.name + " " + node.nodePos));
        }

        /// <summary>
        /// The editor session: a route of four nodes created by clicks, a node inserted on its line,
        /// a node dragged, its settings edited and the panel closed, a later route with a node deleted,
        /// the routes played, a script saved, the exercise saved and rebuilt, and a route deleted after
        /// confirming.
        /// </summary>
        public static int Run(TextWriter output)
        {
            Engine.Reset();
            FreeRouteEditorScene scene = Build(new Exercise());
            output.WriteLine($"Editor camera {scene.EditorCamera.MainCamera.name}, FSM events [{string.Join(", ", scene.EditorCamera.MainCamera.GetComponent<PlayMakerFSM>().ReceivedEvents)}]");

            FreeRouteController route = scene.CreateRoute(new Vector3(0f, 0f, 0f), new Vector3(20f, 0f, 0f), new Vector3(40f, 0f, 10f), new Vector3(60f, 0f, 10f));
            LineRenderer line = scene.Manager._lineRenderers[route.routeData.id]._unityEngineLineRender;
            output.WriteLine($"D4 created {route.routeData.name} ({route.routeData.prefab}), closed {route._isClosed}: {Nodes(route)}; line {line.gameObject.name} of {line.positionCount} points");

            Vector3 onLine = line.GetPosition(line.positionCount / 2);
            scene.ClickLine(route, onLine);
            output.WriteLine($"D5 clicked the line at {onLine}: {Nodes(route)}");

            FreeRouteNode node = route.routeData.nodes[3];
            scene.ClickNode(node, new Vector3(1800f, 200f, 0f));
            Transform panel = UnityEngine.Object.FindObjectOfType<PanelController>().GetPanelTransform();
            output.WriteLine($"D6 clicked {node.name}: selected {scene.Manager._selectedNode.name}, edit panel at {panel.position}");
            scene.DragSelectedNode(node.transform.position + new Vector3(0f, 0f, 5f));
            output.WriteLine($"D6 dragged it to {node.nodePos}; the line passes there: {Enumerable.Range(0, line.positionCount).Any(i => line.GetPosition(i) == node.nodePos)}");
            GUILayout.Press("Close");
            Engine.RunFrame();

            scene.Manager.setInitialSpeed(route, 5f);
            scene.ClickNode(route.routeData.nodes[1], new Vector3(400f, 300f, 0f));
            scene.Manager.setMaxSpeed(route, 12f);
            scene.Manager.setAcceleration(route, 2f);
            scene.Manager.setLights(route, true);
            scene.Manager.setLoop(route, true);
            Engine.RunFrame();
            output.WriteLine("D7 edit panel: " + string.Join(" | ", GUILayout.Drawn));
            GUILayout.Press("Close");
            Engine.RunFrame();
            output.WriteLine($"D7 panel closed: route in edit mode {route.editionStatus}, add-item panel shown {scene.AddItem.enabled}, edit canvases {UnityEngine.Object.FindObjectsOfType<EditFreeRoutesCanvas>().Length}");

            FreeRouteController later = scene.CreateRoute(new Vector3(0f, 0f, 30f), new Vector3(15f, 0f, 30f), new Vector3(30f, 0f, 35f), new Vector3(45f, 0f, 40f), new Vector3(60f, 0f, 40f));
            scene.Manager.deleteFreeRouteNode(later, later.routeData.nodes[2]);
            LineRenderer laterLine = scene.Manager._lineRenderers[later.routeData.id]._unityEngineLineRender;
            output.WriteLine($"D7 later route {later.routeData.name}, closed {later._isClosed}, its node 2 deleted: {Nodes(later)}; line through them {later.routeData.nodes.All(n => Enumerable.Range(0, laterLine.positionCount).Any(i => laterLine.GetPosition(i) == n.nodePos))}, nodes in the scene {UnityEngine.Object.FindObjectsOfType<FreeRouteNode>().Length}");

            scene.Manager.setAllFreeRoutesReady();
            for (int second = 1; second <= 3; second++)
            {
                Engine.RunSeconds(1f);
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "D11 {0} s: {1} at {2}, node {3}, {4:0.00} m/s, lights {5}",
                    second, route._character.gameObject.name, route._character.transform.position, route._currentNode, route._character.speed.magnitude, route._character.lights));
            }
            route.stop();

            string folder = Path.Combine(Path.GetTempPath(), "FreeRouteEditor");
            route.routeData.Scripts.Add(new TMScript { Folder = folder, FileName = "FreeRoute_0.mojo" });
            scene.Manager.routeIdsWithMojoScripts[route.routeData.id] = "FreeRoute.Play(\"FreeRoute_0\")";
            scene.Manager.SaveFreeRouteScripts();
            string scriptPath = Path.Combine(folder, "FreeRoute_0.mojo");
            output.WriteLine($"D9 script saved to {scriptPath}: \"{File.ReadAllText(scriptPath)}\"; exercise runtime scripts {scene.GlobalService.Exercise.TrainingManagerExercise.RuntimeScripts.Count}");

            string exercisePath = SaveExercise(scene.GlobalService.Exercise, Path.Combine(folder, "Exercise.xml"));
            Engine.Reset();
            scene = Build(LoadExercise(exercisePath));
            route = scene.Manager._freeRoutes[0];
            output.WriteLine($"D10 exercise saved to {exercisePath} and rebuilt: {route.routeData.name} ({route.routeData.prefab}): {Nodes(route)}; max speed of node 1 {route.routeData.nodes[1].maxSpeed}; {Nodes(scene.Manager._freeRoutes[1])}");

            scene.Manager.deleteFreeRoute(route);
            Engine.RunFrame();
            output.WriteLine("D8 delete asked: " + string.Join(" | ", GUILayout.Drawn));
            scene.Dialog.Confirm();
            Engine.RunFrame();
            output.WriteLine($"D8 confirmed: routes {scene.Manager._freeRoutes.Count}, line renderers {scene.Manager._lineRenderers.Count}, nodes left {UnityEngine.Object.FindObjectsOfType<FreeRouteNode>().Length}, its character left {route._character.gameObject != null}");
            return 0;
        }
    }
}
