/*
 * Base of the route-building tree. The dependency solver creates each node with its parent and the
 * shared route, editor and lane table. Expand (driven by the user) or Rebuild (from a stored
 * route) then sets its ids and resets its handler map through Init. Events travel up through
 * EvaluateRouteUpstream. A parent that registered a handler for the child named in the Upstream
 * runs that handler; otherwise the event is dropped.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RouteCreator
{
    public abstract class Node : MonoBehaviour
    {
        protected IDependencySolver dependencySolver;
        /// <summary>
        /// Keyed by child node. The map is null until Init runs, and Add throws if the same child
        /// is registered twice.
        /// </summary>
        private Dictionary<Node, UpstreamHandler> upstreamHandlerMap;
        protected Route route;
        protected IRouteEditor routeEditor;
        protected TSLaneInfo[] lanes;
        /// <summary>
        /// Marks a lane or point id as not set; such ids leave MyLane or MyPoint unassigned.
        /// </summary>
        public const int MEANINGLESS_ID = -1;

        [SerializeField]
        private string prefix = string.Empty;

        public Node Parent { get; private set; }
        protected TSLaneInfo MyLane { get; private set; }
        protected TSPoints MyPoint { get; private set; }
        public int LaneId { get; private set; } = MEANINGLESS_ID;
        public int PointId { get; private set; } = MEANINGLESS_ID;

        protected delegate void UpstreamHandler(Upstream upstream);

        protected internal abstract void EvaluateRouteUpstream(Upstream upstream);

        protected internal void Create(Node parent, Route route, IRouteEditor routeEditor,
            TSLaneInfo[] lanes, DependencySolver dependencySolver)
        {
            Parent = parent;
            this.route = route;
            this.routeEditor = routeEditor;
            this.lanes = lanes;
            this.dependencySolver = dependencySolver;
        }

        protected internal virtual void Expand(ExpandStream expandStream)
        {
            SetId(expandStream.LaneId, expandStream.PointId);
            SetName();
            Init();
        }

        /// <summary>
        /// A point is looked up only once a lane is known. If laneId is MEANINGLESS_ID, MyLane
        /// keeps any earlier value. Ids out of range throw.
        /// </summary>
        private void SetId(int laneId, int pointId)
        {
            LaneId = laneId;
            PointId = pointId;
            if (LaneId != MEANINGLESS_ID)
            {
                MyLane = lanes[laneId];
            }

            if (MyLane == null || PointId == MEANINGLESS_ID)
            {
                return;
            }

            MyPoint = MyLane.points[pointId];
        }

        private void SetName()
        {
            name = string.Format("{0}: Lane: {1} Point: {2}", prefix, LaneId, PointId);
        }

        protected virtual void Init()
        {
            upstreamHandlerMap = new Dictionary<Node, UpstreamHandler>();
        }

        protected void RegisterUpstreamHandler(Node node, UpstreamHandler handler)
        {
            upstreamHandlerMap.Add(node, handler);
        }

        protected void ExecuteUpstreamHandler(Upstream upstream)
        {
            if (upstreamHandlerMap.ContainsKey(upstream.Node))
            {
                upstreamHandlerMap[upstream.Node](upstream);
            }
        }

        protected internal virtual void Rebuild(RebuildStream rebuildStream)
        {
            SetId(rebuildStream.LaneId, rebuildStream.PointId);
            SetName();
            Init();
        }

        protected T Create<T>() where T : Node
        {
            return dependencySolver.Create<T>(this);
        }

        protected Node GetRoot()
        {
            Node root = this;
            while (root.Parent != null)
            {
                root = root.Parent;
            }

            return root;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, not at once.
        /// </summary>
        protected internal void Collapse()
        {
            Destroy(gameObject);
        }
    }
}
