// Stand-in for the traffic simulation (traffic AI, spawned hazards, traffic routes): it spawns
// nothing and keeps what it was asked, so the host and the tests can see it.
using System.Collections.Generic;
using TellaDor.Services;

namespace Host
{
    public class TrafficService : ITrafficService
    {
        /// <summary>
        /// Each request, as "Method argument...", in order.
        /// </summary>
        public readonly List<string> Requests = new List<string>();

        public readonly HashSet<string> PlayingRoutes = new HashSet<string>();

        public float TrafficIntensity { get; set; }

        public void SpawnCrossingEntityByDifficulty(TCrossingEntityType type, TDifficulty difficulty)
        {
            Requests.Add($"SpawnCrossingEntityByDifficulty {type} {difficulty}");
        }

        public void SpawnAccidentByDifficulty(TDifficulty difficulty)
        {
            Requests.Add($"SpawnAccidentByDifficulty {difficulty}");
        }

        public void SpawnBrokenCarByDifficulty(TDifficulty difficulty)
        {
            Requests.Add($"SpawnBrokenCarByDifficulty {difficulty}");
        }

        public void SpawnVehicleByDistance(TVehicleType type, float distance)
        {
            Requests.Add($"SpawnVehicleByDistance {type} {distance}");
        }

        public void ClearCrossingEntities()
        {
            Requests.Add("ClearCrossingEntities");
        }

        public void CreateTrafficJam()
        {
            Requests.Add("CreateTrafficJam");
        }

        public void PlayRoute(string routeName)
        {
            PlayingRoutes.Add(routeName);
        }

        public void StopRoute(string routeName)
        {
            PlayingRoutes.Remove(routeName);
        }
    }
}
