namespace RouteCreator
{
    /// <summary>
    /// A click on its way up the tree: the node that sent it last, and the lane and point it is
    /// about.
    /// </summary>
    public class Upstream
    {
        public Node Node { get; private set; }
        public int LaneId { get; set; }
        public int PointId { get; set; }

        public Upstream(Node node, int laneId, int pointId)
        {
            Node = node;
            LaneId = laneId;
            PointId = pointId;
        }

        public void SetUpstreamNode(Node node)
        {
            Node = node;
        }
    }
}
