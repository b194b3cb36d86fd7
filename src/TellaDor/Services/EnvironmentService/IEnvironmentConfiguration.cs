namespace TellaDor.Services.EnvironmentService
{
    /// <summary>
    /// One configuration of the environment.
    /// </summary>
    public interface IEnvironmentConfiguration
    {
    }
}
