// Stand-in for the iTS traffic system's lane data (TSLaneInfo, TSPoints, TSLaneConnector): the
// lanes as points in order, and the connectors that lead from a lane's end into another lane.
using System;
using UnityEngine;

[Serializable]
public class TSPoints
{
    public Vector3 point;
}

[Serializable]
public class TSLaneConnector
{
    /// <summary>The index of the lane this connector leads into.</summary>
    public int nextLane;

    /// <summary>The connector's own points, from the lane's end to the next lane's start.</summary>
    public TSPoints[] points = new TSPoints[0];
}

[Serializable]
public class TSLaneInfo
{
    public TSPoints[] points = new TSPoints[0];
    public TSLaneConnector[] connectors = new TSLaneConnector[0];
}
