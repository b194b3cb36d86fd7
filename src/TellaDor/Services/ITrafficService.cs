namespace TellaDor.Services
{
    /// <summary>
    /// The traffic around the user's vehicle.
    /// </summary>
    public interface ITrafficService
    {
        /// <summary>
        /// Traffic density, from 0 (none) to 1 (high).
        /// </summary>
        float TrafficIntensity { get; set; }

        void SpawnCrossingEntityByDifficulty(TCrossingEntityType type, TDifficulty difficulty);

        void SpawnAccidentByDifficulty(TDifficulty difficulty);

        void SpawnBrokenCarByDifficulty(TDifficulty difficulty);

        /// <summary>
        /// Spawns a vehicle of the type at the distance (m) in front of the user's vehicle.
        /// </summary>
        void SpawnVehicleByDistance(TVehicleType type, float distance);

        void ClearCrossingEntities();

        void CreateTrafficJam();

        void PlayRoute(string routeName);

        void StopRoute(string routeName);
    }
}
