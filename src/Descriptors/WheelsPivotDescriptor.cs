using System;
using UnityEngine;

/// <summary>
/// The pivots of a vehicle's wheels; each wheel's mesh hangs from its pivot's first child.
/// </summary>
public class WheelsPivotDescriptor : MonoBehaviour
{
    public WheelPivot[] TransformPivots;

    [Serializable]
    public class WheelPivot
    {
        public Transform TransformPivot;
    }
}
