/*
 * Local-machine store. Without an injected file system it builds a RealFileSystem for
 * LocalMachine, the same scope the base uses for its folder.
 */
using Alvezo.Modules.Feature.SecureStorage;
using Microsoft.Extensions.Logging;

public class SecureStorageLocalMachine : SecureStorage, ISecureStorageLocalMachine
{
    public SecureStorageLocalMachine(ILogger<SecureStorageLocalMachine> logger, IFileSystem? fileSystem = null)
        : base(fileSystem ?? new RealFileSystem(logger, SecureStorageScope.LocalMachine), logger, SecureStorageScope.LocalMachine)
    {
    }
}
