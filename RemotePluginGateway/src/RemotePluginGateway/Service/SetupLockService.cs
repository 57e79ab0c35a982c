using MeldaTro.Gateway.Api.SelroLix;
using RemotePluginGateway.API.Service;

namespace RemotePluginGateway.Service;

/// <summary>
/// Tracks whether this process holds the central setup lock; _setupLock serialises lock acquisition
/// and setup rereads so they never overlap.
/// </summary>
public class SetupLockService : ISetupLockService
{
    /// <summary>
    /// Written without the semaphore in TryUnlockAsync, so readers outside the semaphore may see a
    /// stale value.
    /// </summary>
    public bool IsSetupLockedByUs { get; private set; } = false;

    private readonly IGCoreApi _selrolix;
    private readonly IHistoryService _historyService;
    private readonly SemaphoreSlim _setupLock = new(1, 1);

    public SetupLockService(IGCoreApi selrolix, IHistoryService historyService)
    {
        _selrolix = selrolix;
        _historyService = historyService;
    }

    /// <summary>
    /// Returns whether the setup is locked.
    /// If it's locked, subsequently don't try to lock the selrolix anymore.
    /// If it's unlocked then selrolix will be asked to lock the setup (but doesn't have to succeed)
    /// </summary>
    /// <returns>True if we've acquired the lock (or already own it), false otherwise</returns>
    public async Task<bool> EnsureLockedAsync(string user, string userIP)
    {
        if (IsSetupLockedByUs)
            return IsSetupLockedByUs; // short circuit when we already know that the setups are locked

        // Only one caller at a time may ask for the lock, so concurrent callers never send
        // duplicate lock requests.
        await _setupLock.WaitAsync();  // wait asynchronously for the lock to be available

        try {
            // check again after we finally acquire the lock as another thread
            // might have successfully acquired the lock for us while we were sleeping
            if (IsSetupLockedByUs)
                return IsSetupLockedByUs;

            // if we don't own the lock yet, then acquire the lock explicitly
            var success = await _selrolix.LockSelroLixSetupAsync(user, userIP);
            // A failed attempt leaves this false, so the next call will ask again.
            IsSetupLockedByUs = success; // if we failed to get the lock simply leave this variable false - no need to check again later

            // The setup is reread right after acquiring the lock so local state matches what we
            // now control.
            if (IsSetupLockedByUs)
                await _historyService.ReadSetupFromSelroLixAsync();

            return IsSetupLockedByUs;
        }
        finally {
            _setupLock.Release();
        }
    }

    /// <summary>
    /// Unlock the G-Core setup independent of our current state.
    /// This will trigger a configuration udpate on the selrolix side for all affected media sources.
    /// Currently affected are MetaSource, RemotePluginLoader, RemotePluginGateway, RemotePluginGatewayDevice.
    /// </summary>
    public async Task<bool> TryUnlockAsync()
    {
        if (!IsSetupLockedByUs)
            return false; // short circuit if we don't even own the lock

        // ask G-Core to unlock the configuration
        var success = await _selrolix.UnlockSelroLixSetupAsync();

        // If unlocking fails we still consider ourselves the owner, so a later call can retry.
        IsSetupLockedByUs = !success; // if it fails, that's probably the worst kind of failure but has to be handled somehow...

        // Returns true for unlocking success, false otherwise
        // unlock is only considered a success when we no longer own the lock and the selrolix told us that is the case
        return !IsSetupLockedByUs;
    }

    /// <summary>
    /// Helper function to call <b>ReadSetupFromSelroLixAsync</b> on the history service if we don't own the lock.
    /// This is used in places where configs should be updated (namely upon startup and reconnect)
    /// but shouldn't be changed (since we don't own the setup lock)
    /// </summary>
    public async Task ReadSetupIfNotLockedAsync()
    {
        // Wait(0) never blocks: if a lock attempt is in flight, this reread is skipped because
        // that attempt rereads the setup itself on success.
        var aquiredLock = _setupLock.Wait(0); // aquire the lock instantly (or don't aquire it) without waiting

        if (!aquiredLock)
            return; // don't read the setup if somebody else owns the lock (we'll read the setup once after unlock since we own the lock then)

        try {
            if (!IsSetupLockedByUs)
                await _historyService.ReadSetupFromSelroLixAsync();
        }
        finally {
            _setupLock.Release();
        }
    }
}
