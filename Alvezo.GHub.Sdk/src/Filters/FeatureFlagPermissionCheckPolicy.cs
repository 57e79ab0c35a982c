using Alvezo.GHub.Sdk.Interfaces;

namespace Alvezo.GHub.Sdk.Filters;

/// <summary>
/// Default policy that determines permission check bypass based on a feature flag.
/// If DoPermissionCheck is false, bypass all permission checks (DefaultAll behavior).
/// </summary>
public class FeatureFlagPermissionCheckPolicy : IPermissionCheckPolicy
{
    private readonly bool _doPermissionCheck;

    /// <summary>
    /// Creates a new FeatureFlagPermissionCheckPolicy
    /// </summary>
    /// <param name="doPermissionCheck">If false, permission checks are bypassed</param>
    public FeatureFlagPermissionCheckPolicy(bool doPermissionCheck)
    {
        _doPermissionCheck = doPermissionCheck;
    }

    /// <summary>
    /// Returns true if permission checks should be bypassed (doPermissionCheck is false)
    /// </summary>
    public Task<bool> ShouldBypassPermissionChecksAsync()
    {
        // The result is inverted: a doPermissionCheck of false yields true, meaning checks are
        // bypassed. The task is already completed, so nothing is awaited.
        return Task.FromResult(!_doPermissionCheck);
    }
}
