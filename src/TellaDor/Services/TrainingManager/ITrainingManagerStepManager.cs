namespace TellaDor.Services.TrainingManager
{
    /// <summary>
    /// The steps of the running exercise.
    /// </summary>
    public interface ITrainingManagerStepManager
    {
        T GetStep<T>();
    }
}
