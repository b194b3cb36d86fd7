// Stand-in for the KDTree asset (nearest-neighbour search over points): a plain search over every
// point, with the same answers.
using UnityEngine;

public class KDTree
{
    private Vector3[] points;

    public static KDTree MakeFromPoints(params Vector3[] points)
    {
        return new KDTree { points = points };
    }

    /// <summary>
    /// The index of the point nearest to pt (the first one on a tie) and its distance; -1 and
    /// infinity when the tree holds no point.
    /// </summary>
    public void FindNearest(Vector3 pt, out int index, out float distance)
    {
        index = -1;
        distance = Mathf.Infinity;
        for (int i = 0; i < points.Length; i++)
        {
            float d = Vector3.Distance(points[i], pt);
            if (d < distance)
            {
                index = i;
                distance = d;
            }
        }
    }
}
