using System.Collections.Generic;

namespace BraveTia.Syntax
{
    /// <summary>
    /// A node of a parsed script; compiling it gives its part of the machine's instruction list.
    /// </summary>
    public abstract class Syntax
    {
        public abstract List<object> Compile();

        /// <summary>
        /// One flat list of the parts, in order: a part that is itself a compiled list is spliced in.
        /// </summary>
        protected List<object> GenerateCompilation(object[] parts)
        {
            var compilation = new List<object>();
            foreach (var part in parts)
            {
                if (part is List<object> list)
                {
                    compilation.AddRange(list);
                }
                else
                {
                    compilation.Add(part);
                }
            }
            return compilation;
        }
    }
}
