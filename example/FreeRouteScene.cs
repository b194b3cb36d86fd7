using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Host;
using RouteCreator;
using TellaDor.Services;
using TellaDor.SimulatorModes;
using TrainingManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Example
{
    /// <summary>
    /// Free routes in simulation mode: the exercise, an XML file, is read; the runtime manager rebuilds
    /// its routes on the scene's ground and registers them by name; setAllFreeRoutesReady plays them.
    /// Arguments: freeroutes [exercise.xml] [seconds] (default: the sample beside the program, 20 s).
    /// </summary>
    public static class FreeRouteScene
    {
        public const string SampleExercise = "FreeRoutesExercise.xml";

        /// <summary>
        /// Builds the scene: the free routes' common parts, and the runtime manager handed the
        /// exercise's routes. The routes are rebuilt on the first frame (the manager's Start).
        /// </summary>
        public static FreeRouteRuntimeManager Build(string exercisePath)
        {
            DiContainer container = new DiContainer();
            FreeRoutesInstaller installer = BuildCommon(container, Mode.Simulation);

            FreeRouteRuntimeManager manager = new GameObject("FreeRouteRuntimeManager").AddComponent<FreeRouteRuntimeManager>();
            using (FileStream file = File.OpenRead(exercisePath))
            {
                var exercise = (TrainingManagerExercise)new XmlSerializer(typeof(TrainingManagerExercise)).Deserialize(file);
                manager._freeRoutesList = exercise.FreeRoutes;
            }
            container.BindInstance(manager);
            SceneContext.Run(container, installer);
            return manager;
        }

        /// <summary>
        /// The parts every free-route scene has: the ground (a box on layer P_Ground), the simulator
        /// mode, the entity stand-in, and the free-routes installer with its node prefab, settings and
        /// sprites (to be run by SceneContext.Run).
        /// </summary>
        public static FreeRoutesInstaller BuildCommon(DiContainer container, Mode mode)
        {
            GameObject ground = new GameObject("Ground");
            ground.layer = LayerMask.NameToLayer("P_Ground");
            BoxCollider groundBox = ground.AddComponent<BoxCollider>();
            groundBox.center = new Vector3(0f, -0.5f, 0f);
            groundBox.size = new Vector3(400f, 1f, 400f);

            FreeRoutesInstaller installer = new GameObject("FreeRoutesInstaller").AddComponent<FreeRoutesInstaller>();
            var settings = new FreeRoutesInstaller.FreeRouteSettings();
            settings.characterOptions["Car"] = Tuple.Create("Car", AssetType.vehicle);
            settings.characterOptions["Bicycle"] = Tuple.Create("Bicycle", AssetType.vehicle);
            settings.characterOptions["Pedestrian"] = Tuple.Create("Pedestrian", AssetType.pedrestrian);
            settings.characterOptions["Ball"] = Tuple.Create("Ball", AssetType.ball);
            settings.pedestrianAnimatorController = new RuntimeAnimatorController { name = "PedestrianLocomotion" };
            Inspector.Set(installer, "_freeRouteSettings", settings);
            Inspector.Set(installer, "_nodeSprites", NodeSprites());
            Inspector.Set(installer, "_freeRouteNodePrefab", NodePrefab());
            Inspector.Set(installer, "_freeRouteLineRendererPrefab", FreeRouteEditorScene.LineRendererPrefab());
            Inspector.Set(installer, "_editFreeRoutesCanvasPrefab", FreeRouteEditorScene.CanvasPrefab());

            container.Bind<ISimulatorModes>().FromInstance(new SimulatorModesService(mode));
            container.Bind<IGameObjectCreationService>().FromInstance(new GameObjectCreationService());
            return installer;
        }

        /// <summary>
        /// A node: its marker is a button with an image and a box collider.
        /// </summary>
        public static GameObject NodePrefab()
        {
            GameObject node = new GameObject("tmFreeRouteNode");
            GameObject button = new GameObject("NodeButton");
            button.transform.SetParent(node.transform);
            FreeRouteNode freeRouteNode = node.AddComponent<FreeRouteNode>();
            Inspector.Set(freeRouteNode, "_nodeButtonGO", button);
            Inspector.Set(freeRouteNode, "_button", button.AddComponent<Button>());
            Inspector.Set(freeRouteNode, "_targetImage", button.AddComponent<Image>());
            Inspector.Set(freeRouteNode, "_nodeButtonCollider", button.AddComponent<BoxCollider>());
            return Engine.MakePrefab(node);
        }

        /// <summary>
        /// Blank placeholder sprites, one per marker state.
        /// </summary>
        public static NodeSprites NodeSprites()
        {
            var sprites = new NodeSprites();
            foreach (var field in typeof(NodeSprites).GetFields())
            {
                field.SetValue(sprites, Sprite.Create(field.Name));
            }
            return sprites;
        }

        public static int Run(string[] args, TextWriter output)
        {
            string path = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, SampleExercise);
            float seconds = args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 20f;

            Engine.Reset();
            FreeRouteRuntimeManager manager = Build(path);
            Engine.RunFrame();
            output.WriteLine($"Free routes of {Path.GetFileName(path)}: {string.Join(", ", manager._freeRoutes.Keys)}");
            manager.setAllFreeRoutesReady();

            string[] names = manager._freeRoutes.Keys.ToArray();
            for (int second = 1; second <= seconds; second++)
            {
                Engine.RunSeconds(1f);
                foreach (string name in names)
                {
                    if (second == 4)
                    {
                        manager.stopRoute(name);
                    }
                    else if (second == 6)
                    {
                        manager.resumeRoute(name);
                    }
                    else if (second == 12)
                    {
                        manager.resetRoute(name);
                        manager.playRoute(name);
                    }
                }
                if (second == 4 || second == 6 || second == 12)
                {
                    output.WriteLine(second == 4 ? "stopRoute each route" : second == 6 ? "resumeRoute each route" : "resetRoute, then playRoute, each route");
                }
                foreach (string name in names)
                {
                    FreeRouteCharacter character = manager._freeRoutes[name]._character;
                    output.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "{0,3} s  {1,-16} {2,-10} at {3} node {4}  {5:0.00} m/s  lights {6}  {7}",
                        second, name, character.gameObject.name, character.transform.position, manager._freeRoutes[name]._currentNode,
                        character.speed.magnitude, manager.getLights(name) ? "on " : "off", manager.getEnabled(name) ? "playing" : "stopped"));
                }
            }
            return 0;
        }
    }
}
