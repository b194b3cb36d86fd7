// Stand-ins for what the host hands the services: the VR headset service (no headset here), the
// simulator's configuration and the configuration of the exercise the scene runs.
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.Services.VR;

namespace Host
{
    public class GlobalVRService : IGlobalVRService
    {
    }

    public class SimulatorConfiguration : IConfiguration
    {
    }

    public class ExerciseConfiguration : IExerciseConfiguration
    {
    }
}
