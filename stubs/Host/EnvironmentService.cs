// Stand-in for the simulator's environment service (weather, daytime, visibility): the host applies
// a configuration and OnEnvConfiguration is raised with it.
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
