/*
 * Builds the top level of the lane tree with one Lane child per entry of the lanes array, using
 * its index as lane id. Clicks pass upward with this node marked as the upstream node.
 */
using UnityEngine;

namespace RouteCreator
{
    public class AllLanes : Node
    {
        protected internal override void Expand(ExpandStream expandStream)
        {
            base.Expand(expandStream);
            for (int i = 0; i < lanes.Length; i++)
            {
                Create<Lane>().Expand(new ExpandStream(i, MEANINGLESS_ID));
            }
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            upstream.SetUpstreamNode(this);
            Parent.EvaluateRouteUpstream(upstream);
        }
    }
}
