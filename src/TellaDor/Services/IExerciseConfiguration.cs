namespace TellaDor.Services
{
    /// <summary>
    /// The configuration of the exercise that a scene runs, handed to every scene service.
    /// </summary>
    public interface IExerciseConfiguration
    {
    }
}
