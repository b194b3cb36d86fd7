// Stand-in for the iTween asset's path functions (with the project's additions to it): a
// Catmull-Rom curve through the transforms' positions. Only the path math is kept; the drawing
// calls draw nothing. Lengths are measured along the curve in steps of 1/1024 m, so that sums and
// differences of them are exact in float and the functions agree with each other.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween
{
    /// <summary>
    /// Sampled points per segment between two control nodes.
    /// </summary>
    private const int SegmentSteps = 20;

    private const float LengthStep = 1f / 1024f;

    /// <summary>
    /// The control points of the curve: the nodes, with one point added at each end along the
    /// end segments, as iTween does.
    /// </summary>
    private static Vector3[] controlPoints(Vector3[] nodes)
    {
        Vector3[] pts = new Vector3[nodes.Length + 2];
        for (int i = 0; i < nodes.Length; i++)
        {
            pts[i + 1] = nodes[i];
        }
        pts[0] = pts[1] + (pts[1] - pts[2]);
        pts[pts.Length - 1] = pts[pts.Length - 2] + (pts[pts.Length - 2] - pts[pts.Length - 3]);
        return pts;
    }

    private static Vector3 catmullRom(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float u)
    {
        if (u == 0f)
        {
            return b;
        }
        return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    /// <summary>
    /// The point at t (0 to 1) of the curve, each segment taking the same share of t.
    /// </summary>
    private static Vector3 interp(Vector3[] pts, float t)
    {
        int numSections = pts.Length - 3;
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;
        return catmullRom(pts[currPt], pts[currPt + 1], pts[currPt + 2], pts[currPt + 3], u);
    }

    private static Vector3[] positions(Transform[] path)
    {
        return path.Select(node => node.position).ToArray();
    }

    private static float quantize(float length)
    {
        return Mathf.Round(length / LengthStep) * LengthStep;
    }

    /// <summary>
    /// The curve's sampled points: every node exactly, and SegmentSteps points per segment.
    /// </summary>
    public static Vector3[] getPathPoints(Transform[] path)
    {
        Vector3[] nodes = positions(path);
        if (nodes.Length < 2)
        {
            return nodes;
        }
        Vector3[] pts = controlPoints(nodes);
        List<Vector3> points = new List<Vector3>();
        for (int s = 0; s < nodes.Length - 1; s++)
        {
            for (int step = 0; step < SegmentSteps; step++)
            {
                points.Add(catmullRom(pts[s], pts[s + 1], pts[s + 2], pts[s + 3], (float)step / SegmentSteps));
            }
        }
        points.Add(nodes[nodes.Length - 1]);
        return points.ToArray();
    }

    /// <summary>
    /// The length along the curve from its start to each sampled point.
    /// </summary>
    private static float[] runningLengths(Vector3[] points)
    {
        float[] lengths = new float[points.Length];
        for (int i = 1; i < points.Length; i++)
        {
            lengths[i] = lengths[i - 1] + quantize(Vector3.Distance(points[i - 1], points[i]));
        }
        return lengths;
    }

    private static int nearestIndex(Vector3[] points, Vector3 point)
    {
        int nearest = 0;
        for (int i = 1; i < points.Length; i++)
        {
            if (Vector3.Distance(points[i], point) < Vector3.Distance(points[nearest], point))
            {
                nearest = i;
            }
        }
        return nearest;
    }

    public static float PathLength(Transform[] path)
    {
        return PathPartialLengths(path).Sum();
    }

    /// <summary>
    /// The length of the straight lines between the nodes.
    /// </summary>
    public static float PathStraightRouteLength(Transform[] path)
    {
        float length = 0f;
        for (int i = 1; i < path.Length; i++)
        {
            length += Vector3.Distance(path[i - 1].position, path[i].position);
        }
        return length;
    }

    /// <summary>
    /// The length along the curve from its start to the sampled point nearest to point.
    /// </summary>
    public static float getPartialPathLength(Transform[] path, Vector3 point)
    {
        Vector3[] points = getPathPoints(path);
        return runningLengths(points)[nearestIndex(points, point)];
    }

    /// <summary>
    /// The share of the curve's length from its start to the sampled point nearest to point.
    /// </summary>
    public static float getPathPointPercent(Transform[] path, Vector3 point)
    {
        return getPartialPathLength(path, point) / PathLength(path);
    }

    /// <summary>
    /// One length per segment between control nodes, measured along the curve.
    /// </summary>
    public static float[] PathPartialLengths(Transform[] path)
    {
        return PathPartialLengths(path, path);
    }

    /// <summary>
    /// One length per segment between the control nodes, measured along the line path's curve
    /// (the control nodes lie on it).
    /// </summary>
    public static float[] PathPartialLengths(Transform[] controlPath, Transform[] linePath)
    {
        Vector3[] points = getPathPoints(linePath);
        float[] lengths = runningLengths(points);
        float[] partials = new float[controlPath.Length - 1];
        for (int i = 0; i < partials.Length; i++)
        {
            partials[i] = lengths[nearestIndex(points, controlPath[i + 1].position)] - lengths[nearestIndex(points, controlPath[i].position)];
        }
        return partials;
    }

    public static float[] PathPartialPercents(Transform[] path)
    {
        return PathPartialPercents(path, path);
    }

    /// <summary>
    /// The partial lengths as shares of the whole; the last share is what the others leave, so
    /// that their running sum reaches 1 exactly.
    /// </summary>
    public static float[] PathPartialPercents(Transform[] controlPath, Transform[] linePath)
    {
        float[] partials = PathPartialLengths(controlPath, linePath);
        float total = partials.Sum();
        float[] percents = new float[partials.Length];
        float sum = 0f;
        for (int i = 0; i < percents.Length - 1; i++)
        {
            percents[i] = partials[i] / total;
            sum += percents[i];
        }
        percents[percents.Length - 1] = 1f - sum;
        return percents;
    }

    /// <summary>
    /// The point at percent (0 to 1) of the curve; each segment takes the same share, whatever
    /// its length.
    /// </summary>
    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        return interp(controlPoints(positions(path)), percent);
    }

    /// <summary>
    /// The point at percent (0 to 1) of the length of the straight lines between the nodes.
    /// </summary>
    public static Vector3 PointOnStraightPath(Transform[] path, float percent)
    {
        float target = PathStraightRouteLength(path) * percent;
        for (int i = 1; i < path.Length; i++)
        {
            float segment = Vector3.Distance(path[i - 1].position, path[i].position);
            if (target <= segment || i == path.Length - 1)
            {
                return path[i - 1].position + (path[i].position - path[i - 1].position) * (segment > 0f ? target / segment : 0f);
            }
            target -= segment;
        }
        return path[0].position;
    }

    public static bool nearlyEqualPoints(Vector3 a, Vector3 b, float tolerance)
    {
        return nearlyEqualFloats(a.x, b.x, tolerance) && nearlyEqualFloats(a.y, b.y, tolerance) && nearlyEqualFloats(a.z, b.z, tolerance);
    }

    public static bool nearlyEqualFloats(float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }

    public static void DrawPath(Transform[] path, Color color)
    {
    }

    public static void DrawStraightPath(Transform[] path, Color color)
    {
    }
}
