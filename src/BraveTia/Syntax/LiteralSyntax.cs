using System.Collections.Generic;
using BraveTia.Common;

namespace BraveTia.Syntax
{
    /// <summary>
    /// A literal value (number, string or bool) written in the script.
    /// </summary>
    public class LiteralSyntax : ExpressionSyntax
    {
        public object Value { get; }

        public LiteralSyntax(object value)
        {
            Value = value;
        }

        public override List<object> Compile()
        {
            return GenerateCompilation(new object[] { InstructionId.Push, Value });
        }
    }
}
