namespace TellaDor.SimulatorModes
{
    /// <summary>
    /// The mode the simulator runs in.
    /// </summary>
    public interface ISimulatorModes
    {
        bool IsTrainingManagerMode();
    }
}
