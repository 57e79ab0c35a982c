/*
 * Declares a marker attribute usable once per class, not inherited.
 */
namespace OneOf;
[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class GenerateOneOfAttribute : System.Attribute { }
