/*
 * Owns the end of a lane in the route tree. Expand draws the last point and a Connectors child
 * offering the next lanes. Picking a lane collapses the connectors, redraws the end with the
 * remove sprite and expands a LaneFromNode for the chosen lane. Clicking the remove marker asks
 * for confirmation; on confirm, every child is destroyed and the node expands again from scratch.
 * Rebuild follows the stored route instead, looking for the next route point on another lane and
 * recreating that state directly.
 */
using UnityEngine;

namespace RouteCreator
{
    public class LastPoint : Node
    {
        [SerializeField]
        private Sprite lastNodeSprite;

        [SerializeField]
        private Sprite removeNodeSprite;

        /// <summary>
        /// The current end marker. It is replaced when the end switches to the remove sprite, and
        /// the handler is registered on the new marker.
        /// </summary>
        private Node lastNode;

        protected internal override void Expand(ExpandStream expandStream)
        {
            base.Expand(expandStream);
            DrawLastNode(lastNodeSprite);
            DrawConnectors();
        }

        private void DrawLastNode(Sprite sprite)
        {
            int lastPointId = MyLane.points.Length - 1;
            var node = Create<Leaf>();
            node.SetSprite(sprite);
            node.Expand(new ExpandStream(LaneId, lastPointId));
            lastNode = node;
        }

        private void DrawConnectors()
        {
            var connector = Create<Connectors>();
            connector.Expand(new ExpandStream(LaneId, MEANINGLESS_ID));
            RegisterUpstreamHandler(connector, CreateSelectedLane);
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            ExecuteUpstreamHandler(upstream);
        }

        private void CreateSelectedLane(Upstream upstream)
        {
            // upstream.Node is the Connectors child, so collapsing it removes every offered lane.
            // LaneId and PointId are those of the clicked lane start, which is point 0.
            upstream.Node.Collapse();
            DrawLastNodeAsRemoveNode();
            DrawSelectedLane(upstream.LaneId, upstream.PointId);
        }

        private void DrawSelectedLane(int lId, int pId)
        {
            var node = Create<LaneFromNode>();
            node.Expand(new ExpandStream(lId, pId));
            RegisterUpstreamHandler(node, UpwardEvaluation);
        }

        private void DrawLastNodeAsRemoveNode()
        {
            // The old marker is destroyed and a new one is created, because handlers are keyed by
            // node instance and the new marker needs ConfirmRemoveLane.
            lastNode.Collapse();
            DrawLastNode(removeNodeSprite);
            RegisterUpstreamHandler(lastNode, ConfirmRemoveLane);
        }

        private void UpwardEvaluation(Upstream upstream)
        {
            // Whatever point the deeper lane ended on, this lane is always used up to its last
            // point, which the parent LaneFromNode adds as the end of its span.
            upstream.PointId = MyLane.points.Length - 1;
            upstream.SetUpstreamNode(this);
            Parent.EvaluateRouteUpstream(upstream);
        }

        private void ConfirmRemoveLane(Upstream upstream)
        {
            var node = Create<ConfirmPopup>();
            RegisterUpstreamHandler(node, DestroyExpandedLaneAndReset);
            // Set invalid IDs to confirm the removal of all Points directly
            node.Expand(new ExpandStream(MEANINGLESS_ID, MEANINGLESS_ID));
            SetConfirmPopup(node);
        }

        private void SetConfirmPopup(ConfirmPopup confirmPopup)
        {
            ConfirmPopupUI ui = confirmPopup.GetComponentInChildren<ConfirmPopupUI>();
            if (ui != null)
            {
                ui.Subtitle = "locution_1699";
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the old children still exist while
        /// Expand runs. Expand's Init replaces the handler map, which drops the handlers for those
        /// children.
        /// </summary>
        private void DestroyExpandedLaneAndReset(Upstream upstream)
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            Expand(new ExpandStream(LaneId, PointId));
        }

        protected internal override void Rebuild(RebuildStream rebuildStream)
        {
            base.Rebuild(rebuildStream);
            int rebuildIndex = SearchRebuildIndexOfNextLane(rebuildStream.RebuildIndex);
            if (rebuildIndex == -1)
            {
                DrawLastNode(lastNodeSprite);
                DrawConnectors();
                return;
            }

            // A later lane exists in the stored route, so the state after a lane pick is
            // recreated: the remove marker, plus a LaneFromNode rebuilt at the route point where
            // that lane starts, with the stream advanced to that point.
            DrawLastNode(removeNodeSprite);
            RegisterUpstreamHandler(lastNode, ConfirmRemoveLane);

            RoutePoint routePoint = route[rebuildIndex];
            int laneId = routePoint.laneId;
            int pointId = routePoint.pointId;
            var laneFromNode = Create<LaneFromNode>();
            RegisterUpstreamHandler(laneFromNode, UpwardEvaluation);
            rebuildStream.RebuildIndex = rebuildIndex;
            rebuildStream.LaneId = laneId;
            rebuildStream.PointId = pointId;
            laneFromNode.Rebuild(rebuildStream);
        }

        /// <summary>
        /// Returns the first index at or after the given one whose lane is set and differs from
        /// this lane, or -1 if the route ends first. With lanes [3, 3, -1, 7], starting at 0 with
        /// LaneId 3, the result is 3.
        /// </summary>
        private int SearchRebuildIndexOfNextLane(int currentRebuildIndex)
        {
            for (; currentRebuildIndex < route.Count; currentRebuildIndex++)
            {
                RoutePoint routePoint = route[currentRebuildIndex];
                if (routePoint.laneId == MEANINGLESS_ID)
                {
                    continue;
                }

                if (routePoint.laneId == LaneId)
                {
                    continue;
                }

                return currentRebuildIndex;
            }

            return -1;
        }
    }
}
