/*
 * Serializable ScenerySetting subtype with no members of its own; its type alone distinguishes it.
 */
namespace TellaDor.Services.SceneryService
{
    [System.Serializable]
    public class EnviroSkySetting : ScenerySetting
    {
    }
}
