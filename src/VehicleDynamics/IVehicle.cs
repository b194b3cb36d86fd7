namespace VehicleDynamics
{
    /// <summary>
    /// A simulated vehicle, made of several objects; GetComponentInVehicle finds a part of it.
    /// </summary>
    public interface IVehicle
    {
        T GetComponentInVehicle<T>();
    }
}
