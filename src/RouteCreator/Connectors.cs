/*
 * Offers the lanes reachable from the end of the current lane. For each connector of MyLane whose
 * next lane is not already an ancestor's lane, it creates a LaneWithOnlyStartNode at that lane's
 * first point. A click on one of these reaches the parent with this node marked as upstream.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RouteCreator
{
    public class Connectors : Node
    {
        private List<Node> connectors;

        protected internal override void Expand(ExpandStream expandStream)
        {
            base.Expand(expandStream);
            DrawConnectors();
        }

        private void DrawConnectors()
        {
            connectors = new List<Node>();
            foreach (var c in MyLane.connectors)
            {
                if (CheckLoopSafety(c.nextLane))
                {
                    var node = Create<LaneWithOnlyStartNode>();
                    node.Expand(new ExpandStream(c.nextLane, MEANINGLESS_ID));

                    connectors.Add(node);
                }
            }
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            upstream.SetUpstreamNode(this);
            Parent.EvaluateRouteUpstream(upstream);
        }

        /// <summary>
        /// Walks the Parent chain up to the root. A lane already on the path is refused so the tree
        /// cannot expand the same lanes in a cycle: on a path 2 → 5, the connector from 5 back to 2
        /// is not shown.
        /// </summary>
        private bool CheckLoopSafety(int laneId)
        {
            for (Node node = Parent; node != null; node = node.Parent)
            {
                if (node.LaneId == laneId)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
