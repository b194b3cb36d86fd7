/*
 * Represents one operation on a named variable. Creating a declaring node has a side effect on the
 * parser: the name is registered there. Compile emits the variable instruction id, the operation
 * id and the name.
 */
namespace BraveTia.Syntax
{
    using Common;
    using Parseator;
    public class VariableSyntax : Syntax
    {
        public string VariableName { get; }

        public VariableOperationId OperationId { get; }

        public VariableSyntax(string variableName, VariableOperationId operationId, Parser parser)
        {
            VariableName = variableName;
            OperationId = operationId;
            // Only Declaration and GlobalDeclaration register the name, so Set nodes leave the
            // parser's variables untouched.
            if (IsDeclaring(operationId))
            {
                parser.AddVariable(variableName);
            }
        }

        private bool IsDeclaring(VariableOperationId operationId)
        {
            return operationId == VariableOperationId.Declaration || operationId == VariableOperationId.GlobalDeclaration;
        }

        public override System.Collections.Generic.List<object> Compile()
        {
            return GenerateCompilation(new object[] { InstructionId.Variable, OperationId, VariableName });
        }
    }
}
