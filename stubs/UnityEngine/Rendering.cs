// Stand-in for Unity's rendering components. Nothing is drawn: a Camera counts its renders, renderers keep
// the bounds their placeholder gives them and the property blocks set on them, a LineRenderer keeps its
// positions, an Animator keeps its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public float[] layerCullDistances = new float[32];
        public bool layerCullSpherical;

        /// <summary>How many times the camera was rendered by hand.</summary>
        [NonSerialized] public int RenderCount;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        public void Render()
        {
            RenderCount++;
        }

        /// <summary>A ray from the camera through a screen point (pixels, origin at the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            if (orthographic)
            {
                Vector3 origin = transform.position + transform.right * (nx * orthographicSize * aspect) + transform.up * (ny * orthographicSize);
                return new Ray(origin, transform.forward);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 direction = transform.forward + transform.right * (nx * tan * aspect) + transform.up * (ny * tan);
            return new Ray(transform.position, direction);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string property, Color value) { colors[property] = value; }
        public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : Color.clear; }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool isEmpty { get { return values.Count == 0; } }
        public void Clear() { values.Clear(); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public Color GetColor(string name) { return values.TryGetValue(name, out object v) ? (Color)v : Color.clear; }
        public float GetFloat(string name) { return values.TryGetValue(name, out object v) ? (float)v : 0f; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            foreach (var pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];
        private Vector3 localBoundsCenter;
        private Vector3 boundsSize;

        /// <summary>World bounds, as the placeholder gives them; they move with the object.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(localBoundsCenter), boundsSize); }
            set
            {
                localBoundsCenter = transform.InverseTransformPoint(value.center);
                boundsSize = value.size;
            }
        }
        [NonSerialized] private MaterialPropertyBlock block;

        public Material material
        {
            get { return sharedMaterial ?? (sharedMaterial = new Material()); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = new MaterialPropertyBlock();
            block.CopyFrom(properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (block != null)
            {
                dest.CopyFrom(block);
            }
        }

        public bool HasPropertyBlock()
        {
            return block != null && !block.isEmpty;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
            set { sharedMesh = value; }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public Bounds bounds { get; private set; }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = default(Bounds);
                return;
            }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        public void RecalculateNormals()
        {
        }
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positionsArray = new Vector3[0];
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public bool useWorldSpace = true;
        public bool loop;
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get { return positionsArray.Length; }
            set { Array.Resize(ref positionsArray, value); }
        }

        public void SetPosition(int index, Vector3 position) { positionsArray[index] = position; }
        public Vector3 GetPosition(int index) { return positionsArray[index]; }

        public void SetPositions(Vector3[] positions)
        {
            positionsArray = positions.ToArray();
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, positionsArray.Length);
            Array.Copy(positionsArray, positions, n);
            return n;
        }

        /// <summary>Puts the line's positions into the mesh, in the line's space.</summary>
        public void BakeMesh(Mesh mesh, Camera camera, bool useTransform = false)
        {
            mesh.vertices = positionsArray.Select(p => useWorldSpace && !useTransform ? transform.InverseTransformPoint(p) : p).ToArray();
            mesh.RecalculateBounds();
        }

        public void BakeMesh(Mesh mesh, bool useTransform = false)
        {
            BakeMesh(mesh, Camera.main, useTransform);
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        [NonSerialized] private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void Play(string stateName) { parameters["state:" + stateName] = true; }
    }

    /// <summary>A blank placeholder image.</summary>
    public class Sprite : Object
    {
        public Rect rect;

        public static Sprite Create(string name)
        {
            return new Sprite { name = name };
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
    }
}
