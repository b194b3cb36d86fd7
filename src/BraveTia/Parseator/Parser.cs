/*
 * Records the names of declared variables in a set that the parser holds.
 */
using System.Collections.Generic;

namespace BraveTia.Parseator
{
    public class Parser
    {
        private readonly HashSet<string> variables = new HashSet<string>();

        /// <summary>
        /// Registers a declared variable's name.
        /// </summary>
        public void AddVariable(string variableName)
        {
            // HashSet.Add ignores a name that is already present, so redeclaring a variable keeps
            // one entry.
            variables.Add(variableName);
        }
    }
}
