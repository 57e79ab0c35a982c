/*
 * Marker attribute for partial OneOfBase subclasses such as the result types. It applies to
 * classes only, once per class, and is not inherited.
 */
namespace OneOf
{
    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class GenerateOneOfAttribute : System.Attribute
    {
        public GenerateOneOfAttribute()
        {
        }
    }
}
