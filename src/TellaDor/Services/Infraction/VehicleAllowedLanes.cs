using UnityEngine;

namespace TellaDor.Services.Infraction
{
    /// <summary>
    /// Asset with the lanes a vehicle may drive on (slot 12 of a user vehicle)
    /// </summary>
    public class VehicleAllowedLanes : ScriptableObject
    {
    }
}
