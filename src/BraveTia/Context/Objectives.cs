/*
 * Keeps an integer score for each objective id in a dictionary. Every read and write locks that
 * dictionary, so updates from different threads don't interleave.
 */
using System.Collections.Generic;

namespace BraveTia.Context
{
    /// <summary>
    /// The score of each objective, by id; an objective not yet scored is 0.
    /// </summary>
    public class Objectives
    {
        private readonly Dictionary<string, int> scores = new Dictionary<string, int>();

        public int this[string objectiveId]
        {
            get
            {
                lock (scores)
                {
                    return scores.TryGetValue(objectiveId, out int score) ? score : 0;
                }
            }
        }

        public void Increase(string objectiveId)
        {
            Add(objectiveId, 1);
        }

        public void Decrease(string objectiveId)
        {
            Add(objectiveId, -1);
        }

        private void Add(string objectiveId, int points)
        {
            lock (scores)
            {
                // The indexer takes the same lock again, which Monitor allows on the thread that
                // already holds it. An id that was never scored reads as 0, so a first Decrease
                // stores -1.
                scores[objectiveId] = this[objectiveId] + points;
            }
        }
    }
}
