using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RouteCreator
{
    /// <summary>
    /// The route being built, from its start to its end. The upstream climbs from the route's end
    /// to its start, so each Add puts its points in front of those already held.
    /// </summary>
    public class Route : IEnumerable<RoutePoint>
    {
        private readonly List<RoutePoint> points = new List<RoutePoint>();

        public int Count => points.Count;

        public RoutePoint this[int index] => points[index];

        /// <summary>
        /// Puts the lane's points from fromPoint to toPoint, both included, in front.
        /// </summary>
        public void Add(TSLaneInfo lane, int laneId, int fromPoint, int toPoint)
        {
            points.InsertRange(0, Enumerable.Range(fromPoint, toPoint - fromPoint + 1)
                .Select(i => new RoutePoint(laneId, i, lane.points[i].point)));
        }

        /// <summary>
        /// Puts the connector's own points in front, with the lane id -1.
        /// </summary>
        public void Add(TSLaneConnector connector)
        {
            points.InsertRange(0, connector.points
                .Select((p, i) => new RoutePoint(Node.MEANINGLESS_ID, i, p.point)));
        }

        public void BeReadyForANewRoute()
        {
            points.Clear();
        }

        public IEnumerator<RoutePoint> GetEnumerator()
        {
            return points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
