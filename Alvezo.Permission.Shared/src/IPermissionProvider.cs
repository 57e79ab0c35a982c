using System.Collections.Generic;

namespace Alvezo.Permission.Shared
{
    /// <summary>
    /// Interface for providing permission data objects.
    /// </summary>
    public interface IPermissionProvider
    {
        /// <summary>
        /// Identifies the set of permissions this provider publishes, alongside its Description.
        /// </summary>
        string PermissionHashCode { get; }
        string Description { get; }
        IEnumerable<PermissionDTO> GetAllPermissions();
    }
}
