using System;

namespace RouteCreator
{
    /// <summary>
    /// The settings a new node starts with; speeds in km/h, accelerations in m/s².
    /// </summary>
    [Serializable]
    public class NodeDefaultSettings
    {
        public bool lights = false;
        public bool backwards = false;
        public bool forceVehicleSpeed = false;
        public float forcedSpeed = 30f;
        public float maxSpeed = 50f;
        public float accelerationInms2 = 2f;
        public float brakeIntensity = 0f;
        public bool isPasiveNode = false;
    }
}
