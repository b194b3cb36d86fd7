/*
 * Serializable ScenerySetting subtype with no members; only its type sets it apart.
 */
using TellaDor.Services.SceneryService;

namespace TellaDor.Services.EnvironmentService.PostProcessing
{
    [System.Serializable]
    public class PostProcessingSetting : ScenerySetting
    {
    }
}
