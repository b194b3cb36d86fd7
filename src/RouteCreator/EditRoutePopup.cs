/*
 * A pass-through node that exposes the route editor to its UI and forwards any upstream event to
 * its parent unchanged.
 */
using UnityEngine;

namespace RouteCreator
{
    public class EditRoutePopup : Node
    {
        public IRouteEditor Editor => routeEditor;

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            Parent.EvaluateRouteUpstream(upstream);
        }
    }
}
