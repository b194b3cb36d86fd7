namespace BraveTia.Common
{
    /// <summary>
    /// The instructions of a compiled list; each is followed by its operands.
    /// </summary>
    public enum InstructionId
    {
        /// <summary>Push, value: pushes the value on the stack.</summary>
        Push,
        /// <summary>Call, "Class.Method": calls a class method.</summary>
        Call,
        /// <summary>Variable, VariableOperationId, name: a variable operation.</summary>
        Variable
    }
}
