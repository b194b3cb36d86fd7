// Stand-in for the exercise flow of the training manager: its steps, and the end of the exercise.
using System.Collections.Generic;
using TellaDor.Services;
using TellaDor.Services.TrainingManager;

namespace Host
{
    public class TrainingManagerSceneService : ITrainingManagerSceneService, ITrainingManagerStepManager
    {
        public readonly List<object> Steps = new List<object>();

        public bool ExerciseEnded { get; private set; }

        public void EndExercise()
        {
            ExerciseEnded = true;
        }

        public T GetStep<T>()
        {
            foreach (var step in Steps)
            {
                if (step is T found)
                {
                    return found;
                }
            }
            return default(T);
        }
    }
}
