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

        /// <summary>How many times the camera was rendered by hand.</summary>
        [NonSerialized] public int RenderCount;

        public void Render()
        {
            RenderCount++;
        }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Clear() { values.Clear(); }
        public void SetFloat(string name, float value) { values[name] = value; }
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
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];

        public Bounds bounds { get; private set; }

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
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positionsArray = new Vector3[0];
        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return positionsArray.Length; }
            set { Array.Resize(ref positionsArray, value); }
        }

        public Vector3 GetPosition(int index) { return positionsArray[index]; }

        public void SetPositions(Vector3[] positions)
        {
            positionsArray = positions.ToArray();
        }

        /// <summary>Puts the line's positions into the mesh, in the line's space.</summary>
        public void BakeMesh(Mesh mesh, Camera camera, bool useTransform = false)
        {
            // The vertices are the bare positions and the camera is ignored; Unity bakes the
            // camera-facing ribbon, with its width.
            mesh.vertices = positionsArray.Select(p => useWorldSpace && !useTransform ? transform.InverseTransformPoint(p) : p).ToArray();
            mesh.RecalculateBounds();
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

        /// <summary>
        /// Any name is stored and read back here; Unity keeps only parameters defined in the
        /// controller and warns about others.
        /// </summary>
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
    }

    /// <summary>A blank placeholder image.</summary>
    public class Sprite : Object
    {
        public static Sprite Create(string name)
        {
            return new Sprite { name = name };
        }
    }

    public class Canvas : Behaviour
    {
    }
}
