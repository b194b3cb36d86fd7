/*
 * Marks only the first point of a lane with an aligned leaf. A click on the leaf reaches the
 * parent with this node as the upstream node, carrying lane id and point 0.
 */
using UnityEngine;

namespace RouteCreator
{
    public class LaneWithOnlyStartNode : Node
    {
        protected internal override void Expand(ExpandStream expandStream)
        {
            base.Expand(expandStream);
            var node = Create<AlignLeaf>();
            node.Expand(new ExpandStream(LaneId, 0));
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            upstream.SetUpstreamNode(this);
            Parent.EvaluateRouteUpstream(upstream);
        }
    }
}
