using System;

namespace BraveTia.Machine
{
    /// <summary>
    /// Marks a method of a <see cref="Class"/> that scripts may call, with its script signature.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ClassMethodAttribute : Attribute
    {
        public ClassMethodAttribute(string returnType, string parameters, string description)
        {
        }
    }
}
