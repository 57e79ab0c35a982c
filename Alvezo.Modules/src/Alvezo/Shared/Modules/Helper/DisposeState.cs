/*
 * Marks whether an object is still usable or has already been disposed.
 */
namespace Alvezo.Shared.Modules.Helper;

public enum DisposeState
{
    NotDisposedAndValid,
    HasBeenDisposed
}
