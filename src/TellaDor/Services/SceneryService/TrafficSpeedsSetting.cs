/*
 * Serializable ScenerySetting subtype adding no fields; its type alone distinguishes it.
 */
namespace TellaDor.Services.SceneryService
{
    [System.Serializable]
    public class TrafficSpeedsSetting : ScenerySetting
    {
    }
}
