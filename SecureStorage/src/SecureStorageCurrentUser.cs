/*
 * Current-user store. Without an injected file system it builds a RealFileSystem for CurrentUser,
 * the same scope the base uses for its folder.
 */
using Alvezo.Modules.Feature.SecureStorage;
using Microsoft.Extensions.Logging;

public class SecureStorageCurrentUser : SecureStorage, ISecureStorageCurrentUser
{
    public SecureStorageCurrentUser(ILogger<SecureStorageCurrentUser> logger, IFileSystem? fileSystem = null)
        : base(fileSystem ?? new RealFileSystem(logger, SecureStorageScope.CurrentUser), logger, SecureStorageScope.CurrentUser)
    {
    }
}
