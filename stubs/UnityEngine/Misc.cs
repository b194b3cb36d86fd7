// Stand-in for Unity's attributes, Resources, Application, Debug, Input, Screen and immediate-mode GUI.
// Input and Screen hold what the host sets; GUILayout keeps what a frame drew, so the host can print it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    /// <summary>
    /// Assets that ship with the project lie in Resources/&lt;path&gt;.asset beside the program: a one-line text
    /// file naming the asset's type. Load makes one instance of it per path.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset) && asset != null)
            {
                return asset;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".asset");
            if (!File.Exists(file))
            {
                return null;
            }
            string typeName = File.ReadAllText(file).Trim();
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                return null;
            }
            asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            return asset;
        }
    }

    public static class Application
    {
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }
    }

    /// <summary>Writes to the console and keeps the messages of the run.</summary>
    public static class Debug
    {
        public static readonly List<string> Messages = new List<string>();

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        private static void Write(string level, object message)
        {
            string text = level + message;
            lock (Messages)
            {
                Messages.Add(text);
            }
            Console.Error.WriteLine(text);
        }
    }

    public static class Input
    {
        private static readonly HashSet<int> held = new HashSet<int>();
        private static readonly Dictionary<int, (int frame, bool down)> edges = new Dictionary<int, (int, bool)>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>The host presses or releases a mouse button: Down or Up holds on the next frame.</summary>
        public static void SetMouseButton(int button, bool isHeld)
        {
            if (held.Contains(button) == isHeld)
            {
                return;
            }
            if (isHeld)
            {
                held.Add(button);
            }
            else
            {
                held.Remove(button);
            }
            edges[button] = (Engine.FrameCount + 1, isHeld);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return edges.TryGetValue(button, out var e) && !e.down && e.frame == Engine.FrameCount;
        }

        internal static void Reset()
        {
            held.Clear();
            edges.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public class GUIStyle
    {
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    /// <summary>Keeps the labels a frame drew; a button the host pressed returns true once.</summary>
    public static class GUILayout
    {
        public static readonly List<string> Drawn = new List<string>();
        private static readonly HashSet<string> pressed = new HashSet<string>();

        /// <summary>The host clicks the button with this text: the next time it is drawn, it returns true.</summary>
        public static void Press(string buttonText)
        {
            pressed.Add(buttonText);
        }

        internal static void BeginFrame()
        {
            Drawn.Clear();
        }

        internal static void Reset()
        {
            BeginFrame();
            pressed.Clear();
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Drawn.Add(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return pressed.Remove(text);
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }
}
