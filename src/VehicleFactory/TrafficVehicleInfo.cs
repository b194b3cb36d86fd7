namespace VehicleFactory
{
    /// <summary>
    /// What the vehicle factory knows of a traffic vehicle.
    /// </summary>
    public class TrafficVehicleInfo
    {
        public enum Id
        {
            Car,
            Bicycle
        }
    }
}
