using TellaDor.Configuration;
using TellaDor.Services;

namespace TellaDor.Factories
{
    /// <summary>
    /// What a logic camera is made with besides its setting.
    /// </summary>
    public class CamParams
    {
        public CamParams(IConfiguration configuration, IExerciseConfiguration exerciseConfiguration)
        {
        }
    }
}
