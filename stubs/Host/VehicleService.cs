// Stand-in for the simulator's vehicle service and vehicle dynamics: the main vehicle is a set of
// parts (here its cargo), and the host changes the cargo's load, which raises OnLoadChanged.
using System;
using System.Collections.Generic;
using TellaDor.Services;
using VehicleDynamics;

namespace Host
{
    public class VehicleService : HostService, IVehicleService
    {
        public VehicleService(IVehicle mainVehicle)
        {
            MainVehicle = mainVehicle;
        }

        public IVehicle MainVehicle { get; }
    }

    public class HostVehicle : IVehicle
    {
        private readonly List<object> _parts;

        public HostVehicle(params object[] parts)
        {
            _parts = new List<object>(parts);
        }

        public T GetComponentInVehicle<T>()
        {
            foreach (var part in _parts)
            {
                if (part is T found)
                {
                    return found;
                }
            }

            return default(T);
        }
    }

    public class Cargo : ICargo
    {
        public event Action OnLoadChanged;

        public void SetLoad(float load)
        {
            OnLoadChanged?.Invoke();
        }
    }
}
