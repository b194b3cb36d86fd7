using UnityEngine;

namespace RouteCreator
{
    public class Lane : Node
    {
        [SerializeField]
        [Range(0, 1)]
        private float pointPercentage = 1;

        protected internal override void Expand(ExpandStream expandStream)
        {
            base.Expand(expandStream);
            // The first and last points always get markers, even when the percentage yields no
            // spacing.
            Create<Leaf>().Expand(new ExpandStream(LaneId, 0));

            int totalPoints = MyLane.points.Length;
            Create<Leaf>().Expand(new ExpandStream(LaneId, totalPoints - 1));
            // For example, 10 points at 0.3 give 3 markers to draw and a spacing of 3, so markers
            // go on points 3 and 6, and the last point keeps its own.
            int pointsToDraw = (int) (totalPoints * pointPercentage);
            if (pointsToDraw == 0)
            {
                return;
            }

            // pointsToDraw is at least 1 here, so the division is safe; a percentage of 1 gives
            // spacing 1 and marks every point.
            int distanceBetweenPoints = totalPoints / pointsToDraw;
            int nextPoint = distanceBetweenPoints;
            while (nextPoint < MyLane.points.Length - 1)
            {
                Create<Leaf>().Expand(new ExpandStream(LaneId, nextPoint));
                nextPoint += distanceBetweenPoints;
            }
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            upstream.SetUpstreamNode(this);
            Parent.EvaluateRouteUpstream(upstream);
        }
    }
}
