/*
 * Vehicle types that SpawnVehicleByDistance can place ahead of the user.
 */
namespace TellaDor.Services
{
    public enum TVehicleType
    {
        emergency
    }
}
