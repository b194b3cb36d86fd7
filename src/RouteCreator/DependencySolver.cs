using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace RouteCreator
{
    /// <summary>
    /// Makes the route tree's nodes: instantiates a node type's prefab under its parent through the
    /// container, and hands the node the route, the route editor, the lanes and this solver.
    /// </summary>
    public class DependencySolver : IDependencySolver
    {
        private readonly DiContainer container;
        private readonly Route route;
        private readonly IRouteEditor routeEditor;
        private readonly TSLaneInfo[] lanes;
        private readonly Canvas canvas;
        private readonly Dictionary<System.Type, Node> prefabs;

        /// <summary>
        /// One prefab per node type, found by the type of its node.
        /// </summary>
        public DependencySolver(DiContainer container, Route route, IRouteEditor routeEditor,
            TSLaneInfo[] lanes, Canvas canvas, IEnumerable<Node> prefabs)
        {
            this.container = container;
            this.route = route;
            this.routeEditor = routeEditor;
            this.lanes = lanes;
            this.canvas = canvas;
            this.prefabs = prefabs.ToDictionary(p => p.GetType());
        }

        public T Create<T>(Node parent) where T : Node
        {
            Transform parentTransform = parent != null ? parent.transform : null;
            T node = container.InstantiatePrefabForComponent<T>(prefabs[typeof(T)], parentTransform);
            node.Create(parent, route, routeEditor, lanes, this);
            return node;
        }

        public Canvas GetCanvas()
        {
            return canvas;
        }
    }
}
