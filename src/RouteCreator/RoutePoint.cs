using UnityEngine;

namespace RouteCreator
{
    /// <summary>
    /// One point of a route: the lane and point it comes from, and where it lies. A connector's
    /// points carry the lane id -1.
    /// </summary>
    public class RoutePoint
    {
        public int laneId;
        public int pointId;
        public Vector3 position;

        public RoutePoint(int laneId, int pointId, Vector3 position)
        {
            this.laneId = laneId;
            this.pointId = pointId;
            this.position = position;
        }
    }
}
