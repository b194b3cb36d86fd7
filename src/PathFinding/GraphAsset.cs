using UnityEngine;

namespace PathFinding
{
    /// <summary>
    /// Asset with a path-finding graph (slots 7 and 10 of a user vehicle: common and handicapped)
    /// </summary>
    public class GraphAsset : ScriptableObject
    {
    }
}
