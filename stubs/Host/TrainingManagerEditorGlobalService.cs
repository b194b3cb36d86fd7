// Stands in for the training-manager editor's global service (exercise loading and saving are the
// editor's): it holds the exercise being edited, which the host hands it.
using TellaDor.Services;
using TrainingManager;

namespace Host
{
    public class TrainingManagerEditorGlobalService : ITrainingManagerEditorGlobalService
    {
        public Exercise Exercise { get; set; } = new Exercise();
    }
}
