/*
 * A node whose Confirm sends an Upstream carrying its own lane and point ids to its parent, and
 * whose Cancel destroys it.
 */
using UnityEngine;

namespace RouteCreator
{
    public class ConfirmPopup : Node
    {
        public void Confirm()
        {
            EvaluateRouteUpstream(new Upstream(this, LaneId, PointId));
        }

        public void Cancel()
        {
            Collapse();
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            Parent.EvaluateRouteUpstream(upstream);
        }
    }
}
