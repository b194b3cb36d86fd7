using UnityEngine;

namespace RouteCreator
{
    public class AlignLeaf : Leaf
    {
        protected override Quaternion GetRotation()
        {
            Vector3 position = GetPosition();
            Vector3 nextPosition = GetNextPosition();

            Vector3 up = CalculateUp(position);
            Vector3 forward = nextPosition - position;
            // The up vector is passed as the look direction and the path direction as the up hint,
            // so the marker faces the ground and points along the lane.
            return Quaternion.LookRotation(up, forward);
        }

        private Vector3 GetNextPosition()
        {
            var points = lanes[LaneId].points;
            int nextPoint = PointId + 1;
            // On the lane's last point there is no next point, so the lane's last step is carried on.
            return nextPoint >= points.Length ? points[PointId].point * 2f - points[PointId - 1].point : points[nextPoint].point;
        }
    }
}
