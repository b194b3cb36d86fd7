namespace TellaDor.SimulatorModes
{
    /// <summary>
    /// The simulator's modes: the simulation itself, or the training manager's editor.
    /// </summary>
    public enum Mode
    {
        Simulation,
        TrainingManager
    }
}
