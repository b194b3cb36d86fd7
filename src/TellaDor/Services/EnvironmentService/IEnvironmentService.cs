namespace TellaDor.Services.EnvironmentService
{
    public delegate void EnvConfiguration(IEnvironmentConfiguration environmentConfiguration);

    /// <summary>
    /// Weather, daytime and visibility of the scene; OnEnvConfiguration is raised when a new
    /// configuration is applied.
    /// </summary>
    public interface IEnvironmentService : IService
    {
        event EnvConfiguration OnEnvConfiguration;
    }
}
