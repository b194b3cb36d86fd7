using UnityEngine;

namespace VehicleDatabase
{
    /// <summary>
    /// Asset with the camera settings of a vehicle (slot 5 of a user vehicle)
    /// </summary>
    public class VehicleCameraSettings : ScriptableObject
    {
    }
}
