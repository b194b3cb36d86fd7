using VehicleDynamics;

namespace TellaDor.Services
{
    /// <summary>
    /// The vehicles of the exercise; MainVehicle is the one the trainee drives.
    /// </summary>
    public interface IVehicleService : IService
    {
        IVehicle MainVehicle { get; }
    }
}
