/*
 * Wraps a generic object stack for the script machine. Its typed pops convert the popped value
 * with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BraveTia.Machine
{
    /// <summary>
    /// The machine's value stack: arguments are pushed in order and popped in reverse.
    /// </summary>
    public class Stack
    {
        private readonly Stack<object> values = new Stack<object>();

        public void Push(object value)
        {
            values.Push(value);
        }

        public object Pop()
        {
            // An empty stack throws with a script-specific message before the inner stack is
            // touched.
            if (values.Count == 0)
            {
                throw new InvalidOperationException("The script stack is empty");
            }
            return values.Pop();
        }

        public string PopString()
        {
            return Convert.ToString(Pop(), CultureInfo.InvariantCulture);
        }

        public float PopNumber()
        {
            // The invariant culture reads a pushed string such as "1.5" as 1.5f, whatever the
            // machine's locale.
            return Convert.ToSingle(Pop(), CultureInfo.InvariantCulture);
        }

        public bool PopBoolean()
        {
            return Convert.ToBoolean(Pop(), CultureInfo.InvariantCulture);
        }

        public void Clear()
        {
            values.Clear();
        }
    }
}
