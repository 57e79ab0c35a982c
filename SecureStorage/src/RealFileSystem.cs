/*
 * Implements IFileSystem on the local disk and wraps protected reads and writes with an
 * IDataProtector chosen once at construction. On Windows that protector is a DpapiDataProtector
 * for the requested scope. Elsewhere it is a CrossPlatformDataProtector with the matching secret
 * scope. Protected writes encrypt in memory and then write the whole file, and protected reads
 * load the whole file and then decrypt it.
 */
using Alvezo.Modules.Feature.SecureStorage;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

public class RealFileSystem : IFileSystem
{
    private readonly IDataProtector _dataProtector;
    private readonly ILogger _logger;

    /// <summary>
    /// An omitted scope means LocalMachine, and any value other than CurrentUser also selects the
    /// machine-wide protector.
    /// </summary>
    public RealFileSystem(ILogger logger, SecureStorageScope scope = SecureStorageScope.LocalMachine)
    {
        var isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        _logger = logger;
        if (isWindows)
        {
            _dataProtector = scope == SecureStorageScope.CurrentUser
               ? new DpapiDataProtector(DataProtectionScope.CurrentUser, logger)
               : new DpapiDataProtector(DataProtectionScope.LocalMachine, logger);
        }
        else
        {
            var secretScope = scope == SecureStorageScope.CurrentUser
                ? CrossPlatformDataProtector.SecretScope.CurrentUser
                : CrossPlatformDataProtector.SecretScope.LocalMachine;

            _dataProtector = new CrossPlatformDataProtector(secretScope, logger);
        }
    }

    public async Task WriteAllBytesAsync(string path, byte[] bytes)
    {
        await File.WriteAllBytesAsync(path, bytes);
    }

    public async Task<byte[]> ReadAllBytesAsync(string path)
    {
        return await File.ReadAllBytesAsync(path);
    }

    public async Task DeleteFileAsync(string path)
    {
        // File.Delete is synchronous, so it runs on the thread pool to give the caller an
        // awaitable task.
        await Task.Run(() => File.Delete(path));
    }

    public bool FileExists(string path)
    {
        return File.Exists(path);
    }

    public bool DirectoryExists(string path)
    {
        // Null or empty paths and any exception from the check all yield false instead of
        // throwing.
        try
        {
            if (string.IsNullOrEmpty(path))
                return false;

            return Directory.Exists(path);
        }
        catch
        {
            return false;
        }
    }

    public async Task WriteProtectedDataAsync(string path, byte[] data, DataProtectionScope scope)
    {
        try
        {
            // Encryption happens before any file I/O, so a failing protector leaves an existing
            // file untouched.
            byte[] protectedData = _dataProtector.Protect(data);
            await WriteAllBytesAsync(path, protectedData);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error writing protected data to: {Path}", path);
            // The bare throw keeps the original stack trace after the error has been logged with
            // its path.
            throw;
        }
    }

    public async Task<byte[]> ReadProtectedDataAsync(string path, DataProtectionScope scope)
    {
        try
        {
            byte[] protectedData = await ReadAllBytesAsync(path);
            return _dataProtector.Unprotect(protectedData);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error reading protected data from: {Path}", path);
            throw;
        }
    }

    public void CreateDirectory(string path)
    {
        Directory.CreateDirectory(path);
    }
}
