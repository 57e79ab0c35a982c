/*
 * Encrypts and decrypts byte arrays, preferring Windows DPAPI and falling back to
 * CrossPlatformDataProtector. On Windows, each call tries ProtectedData first and hands the same
 * input to the fallback if that throws. On other platforms the fallback is used directly. Both
 * directions reject null or empty input before choosing a path.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;

public class DpapiDataProtector : IDataProtector
{
    private readonly DataProtectionScope _scope;
    private readonly ILogger? _logger;
    private readonly CrossPlatformDataProtector _fallbackProtector;

    public DpapiDataProtector(DataProtectionScope scope, ILogger? logger = null)
    {
        _scope = scope;
        _logger = logger;

        // The fallback is built once here with the same scope, so every later call reuses that
        // single instance.
        _fallbackProtector = new CrossPlatformDataProtector(scope, logger);
    }

    public byte[] Protect(byte[] data)
    {
        if (data == null || data.Length == 0)
            throw new ArgumentException("The data to be encrypted must not be empty");

        if (IsWindows)
        {
            try
            {
                return ProtectWithDpapi(data);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Windows DPAPI encryption failed, using fallback: {ex.Message}");
                return _fallbackProtector.Protect(data);
            }
        }
        else
        {
            // Unter Linux/macOS den Fallback verwenden
            return _fallbackProtector.Protect(data);
        }
    }

    public byte[] Unprotect(byte[] encryptedData)
    {
        if (encryptedData == null || encryptedData.Length == 0)
            throw new ArgumentException("The data to be decrypted must not be empty");

        if (IsWindows)
        {
            try
            {
                // If DPAPI throws on bytes the fallback produced earlier, the catch below passes
                // them to the fallback, so both formats can be read back on Windows.
                return UnprotectWithDpapi(encryptedData);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Windows DPAPI decryption failed, using fallback: {ex.Message}");
                return _fallbackProtector.Unprotect(encryptedData);
            }
        }
        else
        {
            // Unter Linux/macOS den Fallback verwenden
            return _fallbackProtector.Unprotect(encryptedData);
        }
    }

    [SupportedOSPlatform("windows")]
    private byte[] ProtectWithDpapi(byte[] data)
    {
        // No extra entropy is passed, so the scope alone decides who can decrypt. CurrentUser ties
        // the result to the Windows account, and LocalMachine ties it to this machine.
        return ProtectedData.Protect(data, null, _scope);
    }

    [SupportedOSPlatform("windows")]
    private byte[] UnprotectWithDpapi(byte[] encryptedData)
    {
        return ProtectedData.Unprotect(encryptedData, null, _scope);
    }

    private static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
}
