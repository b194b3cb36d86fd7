using TrainingManager;

namespace TellaDor.Services
{
    /// <summary>
    /// The training-manager editor's global service: it holds the exercise being edited.
    /// </summary>
    public interface ITrainingManagerEditorGlobalService
    {
        Exercise Exercise { get; }
    }
}
