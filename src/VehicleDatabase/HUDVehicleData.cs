using UnityEngine;

namespace VehicleDatabase
{
    /// <summary>
    /// Asset with the HUD data of a vehicle (slot 8 of a user vehicle)
    /// </summary>
    public class HUDVehicleData : ScriptableObject
    {
    }
}
