using UnityEngine;

namespace VehicleDatabase
{
    /// <summary>
    /// Asset with the camera data of a vehicle (slot 0 of a user vehicle)
    /// </summary>
    public class CameraVehicleData : ScriptableObject
    {
    }
}
