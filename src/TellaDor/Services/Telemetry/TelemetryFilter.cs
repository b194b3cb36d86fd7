using UnityEngine;

namespace TellaDor.Services.Telemetry
{
    /// <summary>
    /// Asset with the telemetry recorded for a vehicle (slot 11 of a user vehicle)
    /// </summary>
    public class TelemetryFilter : ScriptableObject
    {
    }
}
