/*
 * Every access to the row list takes a lock on that list, so rows can be added or cleared while
 * the screen enumerates them without the list changing under the reader.
 */
using System.Collections;
using System.Collections.Generic;

namespace TellaDor.Services
{
    /// <summary>
    /// The rows (name, value) of the results screen; filled by the script thread, read by the screen.
    /// </summary>
    public class ResultsRows : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> rows = new List<KeyValuePair<string, string>>();

        public void AddRow(string name, string value)
        {
            lock (rows)
            {
                rows.Add(new KeyValuePair<string, string>(name, value));
            }
        }

        public void Clear()
        {
            lock (rows)
            {
                rows.Clear();
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            lock (rows)
            {
                // Returns an enumerator over a copy made under the lock, so the lock is not held
                // while the caller iterates; rows added after this call are not seen by that
                // enumeration.
                return new List<KeyValuePair<string, string>>(rows).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
