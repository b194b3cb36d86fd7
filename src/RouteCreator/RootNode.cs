namespace RouteCreator
{
    /// <summary>
    /// The root of the route tree. It offers every lane; once a start point is chosen it follows
    /// the route from there, and when the route comes back whole the edit popup opens.
    /// </summary>
    public class RootNode : Node
    {
        public void Expand()
        {
            Expand(new ExpandStream(MEANINGLESS_ID, MEANINGLESS_ID));
        }

        /// <summary>
        /// Builds the tree again from the route it was given.
        /// </summary>
        public void Rebuild()
        {
            Rebuild(new RebuildStream(MEANINGLESS_ID, MEANINGLESS_ID, 0));
        }

        protected internal override void Expand(ExpandStream expandStream)
        {
            base.Expand(expandStream);
            var node = Create<AllLanes>();
            node.Expand(new ExpandStream(MEANINGLESS_ID, MEANINGLESS_ID));
            RegisterUpstreamHandler(node, CreateLaneFromStartPoint);
        }

        protected internal override void Rebuild(RebuildStream rebuildStream)
        {
            base.Rebuild(rebuildStream);
            // The route starts on a lane point, where the first lane of the tree begins.
            rebuildStream.LaneId = route[0].laneId;
            rebuildStream.PointId = route[0].pointId;
            var node = Create<LaneFromNode>();
            RegisterUpstreamHandler(node, CreateEditRoutePopup);
            node.Rebuild(rebuildStream);
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            ExecuteUpstreamHandler(upstream);
        }

        private void CreateLaneFromStartPoint(Upstream upstream)
        {
            // The lanes give way to the chosen lane, followed from the chosen point.
            upstream.Node.Collapse();
            route.BeReadyForANewRoute();
            var node = Create<LaneFromNode>();
            node.Expand(new ExpandStream(upstream.LaneId, upstream.PointId));
            RegisterUpstreamHandler(node, CreateEditRoutePopup);
        }

        private void CreateEditRoutePopup(Upstream upstream)
        {
            // The route is whole when it comes back here.
            Create<EditRoutePopup>().Expand(new ExpandStream(MEANINGLESS_ID, MEANINGLESS_ID));
        }
    }
}
