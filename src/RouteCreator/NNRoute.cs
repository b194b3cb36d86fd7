/*
 * Nearest-point lookup over a Route. The KD-tree is built once from the positions in the
 * constructor, so later changes to the route are not seen. Until FindNearest runs, Index is -1 and
 * Distance is infinity.
 */
using System.Linq;
using UnityEngine;

namespace RouteCreator
{
    public class NNRoute
    {
        private readonly KDTree kdtree;
        private readonly Route route;
        public float Distance { get; private set; }
        public int Index { get; private set; }
        public RoutePoint NearestPoint { get; private set; }

        public NNRoute(Route route)
        {
            Distance = Mathf.Infinity;
            Index = -1;
            this.route = route;
            kdtree = KDTree.MakeFromPoints(route.Select(p => p.position).ToArray());
        }

        public void FindNearest(Vector3 pt)
        {
            int index;
            float distance;
            kdtree.FindNearest(pt, out index, out distance);
            Index = index;
            Distance = distance;
            NearestPoint = route[Index];
        }
    }
}
