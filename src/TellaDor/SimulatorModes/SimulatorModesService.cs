namespace TellaDor.SimulatorModes
{
    /// <summary>
    /// The mode the simulator was started in.
    /// </summary>
    public class SimulatorModesService : ISimulatorModes
    {
        private readonly Mode _mode;

        public SimulatorModesService(Mode mode)
        {
            _mode = mode;
        }

        public bool IsTrainingManagerMode()
        {
            return _mode == Mode.TrainingManager;
        }
    }
}
