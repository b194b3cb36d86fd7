namespace TellaDor.Configuration
{
    /// <summary>
    /// The configuration of the simulator.
    /// </summary>
    public interface IConfiguration
    {
    }
}
