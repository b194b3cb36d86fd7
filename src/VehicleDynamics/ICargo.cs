using System;

namespace VehicleDynamics
{
    /// <summary>
    /// The load a vehicle carries; OnLoadChanged is raised when it is loaded or unloaded.
    /// </summary>
    public interface ICargo
    {
        event Action OnLoadChanged;
    }
}
