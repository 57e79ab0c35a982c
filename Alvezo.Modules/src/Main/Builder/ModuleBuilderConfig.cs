/*
 * Shares one lazily created cancellation token among callers and cancels it for all of them at
 * once. Dispose drops the source, so the next Token read creates a fresh, uncancelled one.
 */
namespace Alvezo.Modules.Main.Builder;

public class ModuleBuilderConfig : IDisposable
{
    private CancellationTokenSource? _tokenSource;

    public CancellationToken Token
    {
        get
        {
            if (_tokenSource == null)
            {
                lock (this)
                {
                    // The null check is repeated under the lock, so threads racing here create
                    // only one source.
                    _tokenSource ??= new CancellationTokenSource();
                }
            }

            return _tokenSource.Token;
        }
    }

    public void SetCancelTokenForAllTasks()
    {
        try
        {
            var source = _tokenSource;
            if (source != null && !source.IsCancellationRequested)
                source.Cancel();
        }
        catch
        {
            // Ignore
        }
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        _tokenSource?.Dispose();
        _tokenSource = null;
    }
}
