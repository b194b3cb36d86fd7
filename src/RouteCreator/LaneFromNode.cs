/*
 * Shows one lane from a chosen point onward. It draws an aligned first marker at that point, one
 * marker on each point up to the second-to-last, a LastPoint child for the end of the lane and its
 * onward connectors, and a line through the points. Upstream events are routed by the child they
 * came from. A first or middle marker opens a confirm popup. A confirmation ends the route at that
 * point. A route coming back through LastPoint gets the connector and this lane's span added
 * before it goes up. Rebuild makes the same children from a stored route.
 */
using System.Linq;
using UnityEngine;

namespace RouteCreator
{
    public class LaneFromNode : Node
    {
        [SerializeField]
        private LineRenderer lineRenderer;

        [SerializeField]
        private Sprite firstNodeSprite;

        [SerializeField]
        private Sprite middleNodeSprite;

        /// <summary>
        /// The point this lane was entered at; every span this node adds to the route starts here.
        /// </summary>
        private Node firstNode;

        protected internal override void Expand(ExpandStream expandStream)
        {
            base.Expand(expandStream);
            DrawFirstNode(PointId);
            DrawMiddleNodes(PointId);
            DrawLastNode();
            DrawLine(PointId);
        }

        private void DrawFirstNode(int fromPointId)
        {
            var node = Create<AlignLeaf>();
            node.SetSprite(firstNodeSprite);
            node.Expand(new ExpandStream(LaneId, fromPointId));
            firstNode = node;
            RegisterUpstreamHandler(firstNode, CreateConfirmFromMiddlePoint);
        }

        private void DrawMiddleNodes(int fromPointId)
        {
            // Starts just after the entry point and stops before the last point, which LastPoint
            // draws. For example, 6 points entered at point 1 give markers on points 2, 3 and 4.
            for (int i = fromPointId + 1; i < MyLane.points.Length - 1; i++)
            {
                var node = Create<Leaf>();
                node.SetSprite(middleNodeSprite);
                node.Expand(new ExpandStream(LaneId, i));
                RegisterUpstreamHandler(node, CreateConfirmFromMiddlePoint);
            }
        }

        private void DrawLastNode()
        {
            var node = Create<LastPoint>();
            node.Expand(new ExpandStream(LaneId, MEANINGLESS_ID));
            RegisterUpstreamHandler(node, ReturnAllPoints);
        }

        private void DrawLine(int fromPointId)
        {
            // Skip drops the points before the entry point, so the line starts there. Entered at
            // point 2 of 6, the line has 4 positions.
            Vector3[] points = MyLane.points.Skip(fromPointId).Select(p => p.point).ToArray();
            lineRenderer.positionCount = points.Length;
            lineRenderer.SetPositions(points);
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            ExecuteUpstreamHandler(upstream);
        }

        private void CreateConfirmFromMiddlePoint(Upstream upstream)
        {
            var node = Create<ConfirmPopup>();
            node.Expand(new ExpandStream(upstream.LaneId, upstream.PointId));
            RegisterUpstreamHandler(node, ReturnPointsFromMiddle);
            SetConfirmPopup(node);
        }

        private void SetConfirmPopup(ConfirmPopup confirmPopup)
        {
            ConfirmPopupUI ui = confirmPopup.GetComponentInChildren<ConfirmPopupUI>();
            if (ui != null)
            {
                ui.Subtitle = "locution_1700";
            }
        }

        /// <summary>
        /// The popup is destroyed and BeReadyForANewRoute is called before this lane's span, from
        /// the entry point to the confirmed point, is added. The event then goes up as coming from
        /// this node. Each ancestor lane adds its own part only after the deeper lanes have added
        /// theirs.
        /// </summary>
        private void ReturnPointsFromMiddle(Upstream upstream)
        {
            upstream.Node.Collapse();
            route.BeReadyForANewRoute();
            route.Add(MyLane, LaneId, firstNode.PointId, upstream.PointId);
            upstream.SetUpstreamNode(this);
            Parent.EvaluateRouteUpstream(upstream);
        }

        /// <summary>
        /// Here upstream.LaneId is still the lane chosen after this one, so First finds the
        /// connector leading to it and throws if there is none. The connector is added, then this
        /// lane's span up to the end point that LastPoint wrote into PointId. Finally LaneId is set
        /// to this lane so the parent can find its own connector.
        /// </summary>
        private void ReturnAllPoints(Upstream upstream)
        {
            var connector = MyLane.connectors.First(c => c.nextLane == upstream.LaneId);
            route.Add(connector);
            route.Add(MyLane, LaneId, firstNode.PointId, upstream.PointId);
            upstream.LaneId = LaneId;
            upstream.SetUpstreamNode(this);
            Parent.EvaluateRouteUpstream(upstream);
        }

        /// <summary>
        /// Mirrors Expand, except that LastPoint is rebuilt from the stream. The stream is pointed
        /// at this lane before it is passed down, and RebuildIndex carries the progress through the
        /// stored route.
        /// </summary>
        protected internal override void Rebuild(RebuildStream rebuildStream)
        {
            base.Rebuild(rebuildStream);
            DrawFirstNode(PointId);
            DrawMiddleNodes(PointId);
            var lastNode = Create<LastPoint>();
            rebuildStream.LaneId = LaneId;
            rebuildStream.PointId = MEANINGLESS_ID;
            lastNode.Rebuild(rebuildStream);
            RegisterUpstreamHandler(lastNode, ReturnAllPoints);
            DrawLine(PointId);
        }
    }
}
