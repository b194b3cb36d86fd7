using System;

namespace TrainingManager
{
    /// <summary>
    /// An exercise as the editor holds it; its training-manager part keeps what the editor builds.
    /// </summary>
    [Serializable]
    public class Exercise
    {
        public TrainingManagerExercise TrainingManagerExercise { get; set; } = new TrainingManagerExercise();
    }
}
