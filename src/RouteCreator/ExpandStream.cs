namespace RouteCreator
{
    /// <summary>
    /// The lane and point a node is expanded for.
    /// </summary>
    public class ExpandStream
    {
        public int LaneId { get; private set; }
        public int PointId { get; private set; }

        public ExpandStream(int laneId, int pointId)
        {
            LaneId = laneId;
            PointId = pointId;
        }
    }
}
