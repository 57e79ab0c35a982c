/*
 * Acquires and releases the setup lock and reports whether this side holds it.
 */
namespace RemotePluginGateway.API.Service;

public interface ISetupLockService
{
    bool IsSetupLockedByUs { get; }
    Task<bool> EnsureLockedAsync(string user, string userIP);
    Task<bool> TryUnlockAsync();
    Task ReadSetupIfNotLockedAsync();
}
