namespace BraveTia.Syntax
{
    /// <summary>
    /// A syntax that leaves one value on the stack.
    /// </summary>
    public abstract class ExpressionSyntax : Syntax
    {
    }
}
