namespace TellaDor.Services
{
    /// <summary>
    /// The running exercise of the scene.
    /// </summary>
    public interface ITrainingManagerSceneService
    {
        void EndExercise();
    }
}
