using System.Collections.Generic;

namespace TrainingManager
{
    /// <summary>
    /// The scripts an exercise runs, each file once.
    /// </summary>
    public class TMScriptList : List<TMScript>
    {
        /// <summary>
        /// Adds the script unless a script of the same folder and file name is already held.
        /// </summary>
        public void AddWithCheck(TMScript script)
        {
            if (!Exists(s => s.Folder == script.Folder && s.FileName == script.FileName))
            {
                Add(script);
            }
        }
    }
}
