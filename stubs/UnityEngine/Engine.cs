// Stand-in for the Unity engine's player loop, clock and coroutines, and for Object.Instantiate's cloning.
// The host (the example program or a test) runs frames with Engine.RunFrame; the clock is simulated, so a
// run is repeatable and a frame rate is chosen by Engine.DeltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds a frame lasts on the simulated clock.</summary>
        public static float DeltaTime = 0.02f;

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static int FrameCount { get; private set; }

        /// <summary>Destroys every object and resets the clock, the input, the screen and what was drawn.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObjects.ToList())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null))
                {
                    DestroyNow(go);
                }
            }
            GameObjects.Clear();
            destroyQueue.Clear();
            FrameCount = 0;
            DeltaTime = 0.02f;
            Time.Reset();
            Input.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            GUILayout.Reset();
            Debug.Messages.Clear();
        }

        /// <summary>Takes a built hierarchy out of the scene, as a prefab asset is: it is not run, found or
        /// hit; Object.Instantiate clones it into the scene.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            foreach (GameObject go in root.Hierarchy())
            {
                GameObjects.Remove(go);
            }
            return root;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames(Mathf.Max(1, Mathf.RoundToInt(seconds / DeltaTime)));
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, OnGUI, then the deferred destroys.</summary>
        public static void RunFrame()
        {
            // Unlike Unity's player loop, RunFrame calls no FixedUpdate and runs no physics or
            // rendering step.
            FrameCount++;
            Time.Advance(DeltaTime);

            List<MonoBehaviour> behaviours = Active().ToList();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.started && Runs(mb))
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started && Runs(mb))
                {
                    Call(mb, "Update");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    foreach (Coroutine c in mb.coroutines.ToList())
                    {
                        c.Step();
                    }
                    mb.coroutines.RemoveAll(c => c.done);
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started && Runs(mb))
                {
                    Call(mb, "LateUpdate");
                }
            }
            GUILayout.BeginFrame();
            // OnGUI is called once per frame here, whereas Unity calls it at least twice per frame
            // (for its layout and repaint events) and again for each input event.
            foreach (MonoBehaviour mb in Active().ToList())
            {
                if (Runs(mb))
                {
                    Call(mb, "OnGUI");
                }
            }
            ProcessDestroys();
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        private static IEnumerable<MonoBehaviour> Active()
        {
            return GameObjects.ToList().Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());
        }

        internal static void QueueDestroy(Object obj)
        {
            destroyQueue.Add(obj);
        }

        private static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object obj in queue)
                {
                    if (!obj.destroyed)
                    {
                        DestroyNow(obj);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.Hierarchy().Reverse().ToList())
                {
                    bool active = g.activeInHierarchy;
                    foreach (Component c in g.components.ToList())
                    {
                        DestroyComponent(c, active);
                    }
                    g.destroyed = true;
                    GameObjects.Remove(g);
                }
                Transform parent = go.transform.parent;
                if (!ReferenceEquals(parent, null))
                {
                    parent.children.Remove(go.transform);
                }
            }
            else if (obj is Component component)
            {
                bool active = component.gameObject.activeInHierarchy;
                DestroyComponent(component, active);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
            if (c is Behaviour b && b.awoken)
            {
                if (active && b.enabled)
                {
                    b.CallOnDisable();
                }
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Calls a message method (Awake, Start, Update, …) of any access, as Unity does.</summary>
        internal static void Call(object target, string message)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(target, null);
                // Any message that returns an IEnumerator is started here as a coroutine, Update
                // included, whereas Unity accepts Start as a coroutine but not Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class Time
    {
        // Kept in double and counted from the frame number, so the simulated clock does not drift.
        private static double scaledTime;
        private static double unscaled;

        public static float deltaTime { get; private set; }
        public static float time { get { return (float)scaledTime; } }
        /// <summary>
        /// This value advances only when frames run, by DeltaTime each time, and is not affected by
        /// timeScale. In Unity it is wall-clock time, which also passes within and between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaled; } }
        public static float timeScale = 1f;

        internal static void Advance(float delta)
        {
            deltaTime = delta * timeScale;
            scaledTime += (double)(decimal)delta * timeScale;
            unscaled += (double)(decimal)delta;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            scaledTime = unscaled = 0d;
            timeScale = 1f;
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators stepped once a frame after Update.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float waitUntil = -1f;
        private Coroutine waitFor;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            if (done || (waitUntil >= 0f && Time.time < waitUntil - 1e-5f) || (waitFor != null && !waitFor.done))
            {
                return;
            }
            waitUntil = -1f;
            waitFor = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    stack.Clear();
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    waitUntil = Time.time + wait.seconds;
                }
                else if (current is Coroutine other)
                {
                    waitFor = other;
                }
                return;
            }
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    /// <summary>Object.Instantiate: clones a hierarchy, copies serialized fields, remaps inner references.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map, 0);
                }
            }
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform;
            if (!ReferenceEquals(parent, null))
            {
                t.LinkParent(parent);
                t.localPosition = source.transform.localPosition;
                t.localRotation = source.transform.localRotation;
            }
            else
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            List<GameObject> all = clone.Hierarchy().ToList();
            Engine.GameObjects.AddRange(all);
            foreach (GameObject go in all)
            {
                if (go.activeInHierarchy)
                {
                    go.WakeUp();
                }
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            go.layer = source.layer;
            go.active = source.activeSelf;
            map[source] = go;
            foreach (Component c in source.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            Transform t = go.transform;
            t.localScale = source.transform.localScale;
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.LinkParent(t);
                childClone.transform.localPosition = child.localPosition;
                childClone.transform.localRotation = child.localRotation;
            }
            return go;
        }

        private static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly)
            {
                return false;
            }
            if (f.DeclaringType.Namespace?.StartsWith("UnityEngine") == true)
            {
                return true;
            }
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Transform))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f) && Copyable(f.FieldType))
                    {
                        f.SetValue(to, Map(f.GetValue(from), map, depth));
                    }
                }
            }
        }

        private static bool Copyable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || typeof(Object).IsAssignableFrom(type) || type.IsArray)
            {
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return true;
            }
            // Fields of abstract or interface type are copied here as well: they share the
            // original's object unless it is a [Serializable] class, which is then cloned. Unity's
            // Instantiate skips such fields unless they carry [SerializeReference], so the clone
            // keeps the value its own constructor set.
            return type.IsClass && !typeof(Delegate).IsAssignableFrom(type) && (type.IsSerializable || type.IsAbstract || type.IsInterface);
        }

        private static object Map(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (depth > 10)
            {
                return null;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Map(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(Map(item, map, depth + 1));
                }
                return list;
            }
            if (!type.IsSerializable || value is Delegate)
            {
                return value;
            }
            // The nested object is created without running its constructor, and every instance
            // field is carried over: [NonSerialized] fields by reference, and all others, private
            // ones included, by copy. Unity copies only the public and [SerializeField] fields of
            // a nested [Serializable] class and leaves the others as its constructor sets them.
            object clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(clone, f.IsNotSerialized ? f.GetValue(value) : Map(f.GetValue(value), map, depth + 1));
                }
            }
            return clone;
        }
    }
}
