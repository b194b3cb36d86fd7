/*
 * Compiles an assignment: the right-hand expression is compiled along with the inherited variable
 * instruction, whose operation is fixed to Set.
 */
namespace BraveTia.Syntax
{
    public class VariableSetSyntax : VariableSyntax
    {
        public ExpressionSyntax RightOperand { get; }

        public VariableSetSyntax(string variableName, ExpressionSyntax rightOperand, Parseator.Parser parser) : base(variableName, Common.VariableOperationId.Set, parser)
        {
            RightOperand = rightOperand;
        }
        public override System.Collections.Generic.List<object> Compile()
        {
            // The operand's compiled output comes before the variable's own Set instruction in the
            // array passed to GenerateCompilation.
            return GenerateCompilation(new object[] { RightOperand.Compile(), base.Compile() });
        }
    }
}
