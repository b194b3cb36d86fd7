// Stand-in for the simulator's environment service (weather, daytime, visibility): the host applies
// a configuration, it is kept and OnEnvConfiguration is raised.
using TellaDor.Services.EnvironmentService;

namespace Host
{
    public class EnvironmentService : HostService, IEnvironmentService
    {
        public event EnvConfiguration OnEnvConfiguration;

        public void Configure(IEnvironmentConfiguration configuration)
        {
            OnEnvConfiguration?.Invoke(configuration);
        }
    }

    public class EnvironmentConfiguration : IEnvironmentConfiguration
    {
        public string Name { get; }

        public EnvironmentConfiguration(string name)
        {
            Name = name;
        }
    }
}
