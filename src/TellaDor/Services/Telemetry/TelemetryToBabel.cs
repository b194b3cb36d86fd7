using UnityEngine;

namespace TellaDor.Services.Telemetry
{
    /// <summary>
    /// Asset translating a vehicle's telemetry (slot 6 of a user vehicle; the resource DefaultTelemetryToBabel otherwise)
    /// </summary>
    public class TelemetryToBabel : ScriptableObject
    {
    }
}
