namespace BraveTia.Common
{
    public enum VariableOperationId
    {
        /// <summary>Declares a variable of the running script.</summary>
        Declaration,
        /// <summary>Declares a variable kept across the machine's runs.</summary>
        GlobalDeclaration,
        /// <summary>Pops a value into the variable.</summary>
        Set,
        /// <summary>Pushes the variable's value.</summary>
        Read
    }
}
