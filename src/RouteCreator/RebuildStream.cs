namespace RouteCreator
{
    /// <summary>
    /// Shared by the nodes of a rebuild: the lane and point of the node being rebuilt, and the
    /// index of the route point the rebuild has reached.
    /// </summary>
    public class RebuildStream
    {
        public int LaneId { get; set; }
        public int PointId { get; set; }
        public int RebuildIndex { get; set; }

        public RebuildStream(int laneId, int pointId, int rebuildIndex)
        {
            LaneId = laneId;
            PointId = pointId;
            RebuildIndex = rebuildIndex;
        }
    }
}
