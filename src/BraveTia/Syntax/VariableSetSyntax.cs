namespace BraveTia.Syntax
{
    public class VariableSetSyntax : VariableSyntax
    {
        public ExpressionSyntax RightOperator { get; }

        /// <summary>
        /// Set is not a declaration, so the name is never registered here.
        /// </summary>
        public VariableSetSyntax(string variableName, ExpressionSyntax rightOperator, Parseator.Parser parser) : base(variableName, Common.VariableOperationId.Set, parser)
        {
            RightOperator = rightOperator;
        }
        public override System.Collections.Generic.List<object> Compile()
        {
            // The right-hand expression compiles first, so its value exists before the variable's
            // Set instruction runs.
            return GenerateCompilation(new object[] { RightOperator.Compile(), base.Compile() });
        }
    }
}
