using System.Collections.Generic;

namespace BraveTia.Context
{
    /// <summary>
    /// The ids of the locutions already played once.
    /// </summary>
    public class Locutions
    {
        private readonly HashSet<string> played = new HashSet<string>();

        public bool AlreadyPlayed(string id)
        {
            return played.Contains(id);
        }

        public void SetPlayed(string id)
        {
            played.Add(id);
        }

        public void Clear()
        {
            played.Clear();
        }
    }
}
