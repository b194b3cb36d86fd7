/*
 * Serializable ScenerySetting subtype with no members; only its type sets it apart.
 */
using TellaDor.Services.SceneryService;

namespace TellaDor.Services.EnvironmentService.Shadow
{
    [System.Serializable]
    public class ShadowSetting : ScenerySetting
    {
    }
}
