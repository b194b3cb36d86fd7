using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RouteCreator
{
    /// <summary>
    /// The nodes of a free route, in route order, with the arrays the path functions take.
    /// </summary>
    public class CustomList<T> : List<T> where T : Component, INodeSettingsAccesible
    {
        /// <summary>
        /// Set when a node's settings change: the route holds edits not yet saved.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Every node's transform: the path the character follows node by node.
        /// </summary>
        public Transform[] controlPath
        {
            get { return this.Select(node => node.transform).ToArray(); }
        }

        /// <summary>
        /// The transforms of the nodes the drawn line runs through; inserted nodes lie on it
        /// without shaping it.
        /// </summary>
        public Transform[] lineRendererPath
        {
            get { return this.Where(node => node.isPartOfLineRenderPath).Select(node => node.transform).ToArray(); }
        }

        /// <summary>
        /// The nodes' settings, or null while the list has no nodes.
        /// </summary>
        public IEnumerable<FreeRouteNode.Settings> nodeSettings
        {
            get { return Count == 0 ? null : this.Select(node => node.settings); }
        }

        /// <summary>
        /// True when a node off the line path exists.
        /// </summary>
        public bool nodesInserted()
        {
            return this.Any(node => !node.isPartOfLineRenderPath);
        }

        public void setDirty()
        {
            _isDirty = true;
        }
    }
}
