/*
 * Two-value flag recording whether an object has been disposed; zero means not disposed.
 */
namespace Alvezo.Shared.Modules.Helper
{
    public enum DisposeState
    {
        NotDisposedAndValid = 0,
        HasBeenDisposed = 1,
    }
}
