using UnityEngine;
using Zenject;

namespace RouteCreator
{
    public partial class FreeRouteNode
    {
        /// <summary>
        /// The position the node is built at; Initialize puts it in the node data.
        /// </summary>
        private Vector3 _nodePos;

        /// <summary>
        /// The ground normal under the node, from the last ground raycast.
        /// </summary>
        private Vector3 normalDir;

        /// <summary>
        /// The direction the node's marker faces.
        /// </summary>
        private Vector3 forwardDir;

        /// <summary>
        /// The mouse position, in pixels, when the node was last clicked.
        /// </summary>
        public Vector3 pixelCoorsMousePosOnClick;

        public class FreeRouteNodeFactory : Factory<Vector3, int, int, FreeRouteNode> { }
    }
}
