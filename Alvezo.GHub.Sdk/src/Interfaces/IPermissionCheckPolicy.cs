using System.Threading.Tasks;

namespace Alvezo.GHub.Sdk.Interfaces
{
    /// <summary>
    /// Lets a service skip permission checks.
    /// </summary>
    public interface IPermissionCheckPolicy
    {
        /// <summary>
        /// Determines whether permission checks should be bypassed for this service.
        /// Implementations may return true to skip certain permission checks.
        /// </summary>
        Task<bool> ShouldBypassPermissionChecksAsync();
    }
}
