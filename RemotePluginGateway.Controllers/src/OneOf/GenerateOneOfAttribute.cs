/*
 * Declares an empty marker attribute that can be placed once per class and is not inherited by
 * derived classes.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member 'OneOf'

namespace OneOf
{
    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class GenerateOneOfAttribute : System.Attribute
    {
    }
}
