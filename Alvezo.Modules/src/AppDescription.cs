/*
 * Wraps description text; Invalid is the empty-string sentinel.
 */
namespace Alvezo.Modules
{
    public record struct AppDescription(string Info)
    {
        public static readonly AppDescription Invalid = new(string.Empty);
    }
}
