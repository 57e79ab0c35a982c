using System;

namespace OneOf
{
    /// <summary>
    /// Attribute for generated discriminated union types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class GenerateOneOfAttribute : Attribute
    {
        /// <summary>
        /// Marker only; it carries no state, so the constructor takes no arguments.
        /// </summary>
        public GenerateOneOfAttribute() { }
    }
}
