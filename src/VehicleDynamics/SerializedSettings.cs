using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// Asset with the dynamics settings of a vehicle (slot 2)
    /// </summary>
    public class SerializedSettings : ScriptableObject
    {
    }
}
