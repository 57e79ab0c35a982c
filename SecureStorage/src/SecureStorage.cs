/*
 * Stores encrypted files under a per-scope root folder named Alvezo. Reads, writes and deletes run
 * one at a time through a single-slot semaphore. Callers pass paths relative to that root, and
 * each operation combines them with the root and hands encryption and disk access to the injected
 * IFileSystem. The constructor creates the root folder at once, and writes also create any
 * subfolder named in the relative path.
 */
using Alvezo.Modules.Feature.SecureStorage;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public class SecureStorage : ISecureStorage
{
    private const string RootFolder = "Alvezo";

    public string RootPath => _folderPath;

    private readonly string _folderPath;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger _logger;
    /// <summary>
    /// With one slot per instance, writes, reads and deletes on the same store never overlap, while
    /// separate stores keep separate locks.
    /// </summary>
    private readonly SemaphoreSlim _slimLock = new SemaphoreSlim(1, 1);

    private readonly DataProtectionScope _dataProtectionScope;
    private string GetPath(string fileName) => Path.Combine(_folderPath, fileName);

    public SecureStorage(IFileSystem fileSystem, ILogger logger, SecureStorageScope scope)
    {
        _fileSystem = fileSystem;
        _logger = logger;
        _folderPath = Path.Combine(SecureStorageTools.GetLocalPath(scope), RootFolder);
        _fileSystem.CreateDirectory(_folderPath);

        var isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        if (isWindows)
        {
            // On other platforms this field keeps the enum's default value.
            _dataProtectionScope = scope == SecureStorageScope.CurrentUser
                ? DataProtectionScope.CurrentUser
                : DataProtectionScope.LocalMachine;
        }
    }

    public async Task WriteAsync(string relativefilePath, byte[] data)
    {
        // For "keys/api.bin" this yields <root>/Alvezo/keys/api.bin, and the next step creates
        // <root>/Alvezo/keys if it is missing.
        string filePath = GetPath(relativefilePath);

        // Immer zuerst sicherstellen, dass der Ordner existiert
        EnsureDirectoryExists(filePath);

        // Only the protected write is guarded. The directory step above runs outside the lock, and
        // in RealFileSystem creating an existing folder again does nothing.
        await _slimLock.WaitAsync();
        try
        {
            await _fileSystem.WriteProtectedDataAsync(filePath, data, _dataProtectionScope);
        }
        finally
        {
            _slimLock.Release();
        }
    }

    private void EnsureDirectoryExists(string filePath)
    {
        var directory = Path.GetDirectoryName(filePath);
        // A path with no directory part skips creation. Errors are logged with the folder name and
        // rethrown to the writer.
        if (!string.IsNullOrEmpty(directory))
        {
            try
            {
                if (!_fileSystem.DirectoryExists(directory))
                {
                    _logger.LogTrace("Creating secure storage directory: {Directory}", directory);
                    _fileSystem.CreateDirectory(directory);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error creating directory: {Directory}", directory);
                throw;
            }
        }
    }

    public async Task<byte[]> ReadAsync(string relativefilePath)
    {
        string filePath = GetPath(relativefilePath);

        await _slimLock.WaitAsync();
        try
        {
            // A missing file is an error here, unlike DeleteAsync, which treats it as nothing to
            // do.
            if (!_fileSystem.FileExists(filePath))
            {
                throw new FileNotFoundException($"The file '{filePath}' does not exist.");
            }

            return await _fileSystem.ReadProtectedDataAsync(filePath, _dataProtectionScope);
        }
        finally
        {
            _slimLock.Release();
        }
    }

    public async Task DeleteAsync(string relativefilePath)
    {
        string filePath = GetPath(relativefilePath);

        await _slimLock.WaitAsync();
        try
        {
            if (_fileSystem.FileExists(filePath))
            {
                await _fileSystem.DeleteFileAsync(filePath);
            }
        }
        finally
        {
            _slimLock.Release();
        }
    }

    public Task<bool> FileExistsAsync(string relativefilePath)
    {
        string filePath = GetPath(relativefilePath);
        // This check runs without the lock, so the answer can change before a following read or
        // delete.
        return Task.FromResult(_fileSystem.FileExists(filePath));
    }
}
