// Stands in for asset loading and network spawning (IGameObjectCreationService): the entities are
// placeholders built by name (a car with its graphics and wheel descriptors, a bicycle, a pedestrian
// with an animator and a "Body" mesh, a ball), loaded once as prefabs; NetCreate spawns a copy named as
// the entity. Both answer at once.
using System;
using System.Collections.Generic;
using TellaDor.Services;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public class GameObjectCreationService : IGameObjectCreationService
    {
        private readonly Dictionary<string, GameObject> _loaded = new Dictionary<string, GameObject>();

        public void GetEntity(string name, Action<GameObject> onLoaded)
        {
            if (!_loaded.TryGetValue(name, out GameObject entity))
            {
                switch (name)
                {
                    case "Car": entity = Car(); break;
                    case "Bicycle": entity = Bicycle(); break;
                    case "Pedestrian": entity = Pedestrian(); break;
                    case "Ball": entity = Ball(); break;
                    default:
                        Debug.LogError("No entity named " + name);
                        return;
                }
                entity.name = name;
                _loaded[name] = Engine.MakePrefab(entity);
            }
            onLoaded(entity);
        }

        public void NetCreate(GameObject loadedObject, Action<GameObject> onCreated)
        {
            GameObject spawned = Object.Instantiate(loadedObject);
            spawned.name = loadedObject.name;
            onCreated(spawned);
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = localPosition;
            return go;
        }

        private static T Mesh<T>(GameObject parent, string name, Vector3 localPosition, Vector3 size) where T : Renderer
        {
            T renderer = Child(parent, name, localPosition).AddComponent<T>();
            renderer.bounds = new Bounds(renderer.transform.position, size);
            return renderer;
        }

        private static GameObject Car()
        {
            GameObject car = new GameObject();
            MeshRenderer body = Mesh<MeshRenderer>(car, "Body", new Vector3(0f, 0.8f, 0f), new Vector3(1.8f, 1.4f, 4.2f));
            GameObject dipLightPivot = Child(car, "DipLightPivot", new Vector3(0f, 0.7f, 2.1f));
            Child(dipLightPivot, "DipLights", Vector3.zero);
            var graphics = car.AddComponent<JALTALORTrafficVehicleGraphicsDescriptor>();
            graphics.DipLightPivot = dipLightPivot.transform;
            graphics.ChasisRenderer = body;
            var wheels = car.AddComponent<WheelsPivotDescriptor>();
            var pivots = new List<WheelsPivotDescriptor.WheelPivot>();
            foreach (var (name, x, z) in new[] { ("Wheel_FL", -0.8f, 1.3f), ("Wheel_FR", 0.8f, 1.3f), ("Wheel_RL", -0.8f, -1.3f), ("Wheel_RR", 0.8f, -1.3f) })
            {
                GameObject pivot = Child(car, name, new Vector3(x, 0.35f, z));
                Mesh<MeshRenderer>(pivot, "Mesh", Vector3.zero, new Vector3(0.25f, 0.7f, 0.7f));
                pivots.Add(new WheelsPivotDescriptor.WheelPivot { TransformPivot = pivot.transform });
            }
            wheels.TransformPivots = pivots.ToArray();
            return car;
        }

        private static GameObject Bicycle()
        {
            GameObject bicycle = new GameObject();
            Mesh<MeshRenderer>(bicycle, "Frame", new Vector3(0f, 0.5f, 0f), new Vector3(0.5f, 1f, 1.8f));
            Child(bicycle, "Rider", Vector3.zero).AddComponent<Animator>();
            return bicycle;
        }

        private static GameObject Pedestrian()
        {
            GameObject pedestrian = new GameObject();
            pedestrian.AddComponent<Animator>().enabled = false;
            Mesh<SkinnedMeshRenderer>(pedestrian, "Body", new Vector3(0f, 0.9f, 0f), new Vector3(0.5f, 1.8f, 0.3f));
            return pedestrian;
        }

        private static GameObject Ball()
        {
            GameObject ball = new GameObject();
            Mesh<MeshRenderer>(ball, "Sphere", new Vector3(0f, 0.25f, 0f), new Vector3(0.5f, 0.5f, 0.5f));
            return ball;
        }
    }
}
