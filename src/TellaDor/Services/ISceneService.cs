namespace TellaDor.Services
{
    /// <summary>
    /// A service that lives in a scene: the start initializes it once the scene is installed, and it
    /// hears the exercise end and the scene close.
    /// </summary>
    public interface ISceneService
    {
        void InitializeInScene(IExerciseConfiguration exerciseConfiguration);
        void OnExerciseEndInScene();
        void FinalizeInScene();
    }
}
