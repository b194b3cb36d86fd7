using UnityEngine;

namespace VehicleDatabase
{
    /// <summary>
    /// Asset with the sounds of a vehicle (slot 3 of a user vehicle)
    /// </summary>
    public class VehicleSounds : ScriptableObject
    {
    }
}
