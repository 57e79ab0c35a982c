/*
 * Encrypts and decrypts byte arrays with AES-256-CBC, using a key derived by PBKDF2-SHA256 from a
 * random entropy file kept on disk for each scope. Protect creates that file on first use.
 * Unprotect only reads it, so unprotecting before any Protect in the same scope fails. The output
 * layout is 16 bytes of salt, then 16 bytes of IV, then the ciphertext. Unprotect reads the data
 * back at those fixed offsets. Each instance holds only a scope and an optional logger, so the
 * file on disk is the only state shared between instances.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

public class CrossPlatformDataProtector : IDataProtector
{
    private const string ENTROPY_FILE_USER = "user_entropy.key";
    private const string ENTROPY_FILE_MACHINE = "machine_entropy.key";
    private const string KEY_DIRECTORY_USER = ".secret-keys";
    /// <summary>
    /// Used as the machine-scope directory on every non-Windows platform, not just Linux. The user
    /// directory constant is instead a subfolder name under a per-user base.
    /// </summary>
    private const string KEY_DIRECTORY_MACHINE = "/var/lib/secret-keys";

    /// <summary>
    /// Selects the entropy file for both directions. Data protected under one scope only decrypts
    /// with the same scope's file.
    /// </summary>
    private readonly SecretScope _scope;
    private readonly ILogger? _logger;

    public enum SecretScope
    {
        CurrentUser,
        LocalMachine
    }

    // Platform determination
    private static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
    private static bool IsLinux => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

    // Constructor for a direct SecretScope parameter
    public CrossPlatformDataProtector(SecretScope scope, ILogger? logger = null)
    {
        _scope = scope;
        _logger = logger;
    }

    // Constructor for DataProtectionScope parameter (Windows compatibility)
    public CrossPlatformDataProtector(DataProtectionScope scope, ILogger? logger = null)
    {
        // Every DataProtectionScope other than CurrentUser maps to LocalMachine.
        _scope = scope == DataProtectionScope.CurrentUser
            ? SecretScope.CurrentUser
            : SecretScope.LocalMachine;
        _logger = logger;
    }

    public byte[] Protect(byte[] data)
    {
        if (data == null || data.Length == 0)
            throw new ArgumentException("Data to encrypt must not be empty", nameof(data));

        // Failures inside this block, such as I/O errors while creating the entropy file, are
        // rethrown as CryptographicException with the original as inner exception.
        try
        {
            using var aes = Aes.Create();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            // Entropie abrufen und Schlüssel ableiten
            var entropy = GetOrCreateEntropyKey(_scope);
            // A fresh random salt and IV are used for each call, so protecting the same bytes
            // twice gives different output and a different derived key.
            var salt = new byte[16];

            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }

            aes.GenerateIV();

            // Unprotect must repeat the same 20000 iterations and SHA-256, or the derived key
            // differs.
            using (var derivation = new Rfc2898DeriveBytes(entropy, salt, 20000, HashAlgorithmName.SHA256))
            {
                aes.Key = derivation.GetBytes(32);
            }

            // Verschlüsselung mit MemoryStream
            using (var encryptor = aes.CreateEncryptor())
            using (var memStream = new MemoryStream())
            {
                // Salt + IV + verschlüsselte Daten speichern
                memStream.Write(salt, 0, salt.Length);
                // Salt and IV come first because Unprotect reads them at offsets 0 and 16. For
                // example, 20 input bytes pad to 32 bytes of ciphertext, giving 64 bytes in all.
                memStream.Write(aes.IV, 0, aes.IV.Length);

                using (var cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                    // Writes the PKCS7-padded last block. Disposing the CryptoStream also closes
                    // memStream, and ToArray below still works on a closed MemoryStream.
                    cryptoStream.FlushFinalBlock();
                }

                return memStream.ToArray();
            }
        }
        catch (Exception ex)
        {
            throw new CryptographicException($"Error during cross-platform encryption: {ex.Message}", ex);
        }
    }

    public byte[] Unprotect(byte[] encryptedData)
    {
        if (encryptedData == null || encryptedData.Length == 0)
            throw new ArgumentException("Data to decrypt must not be empty", nameof(encryptedData));

        // Only the header length is checked here.
        if (encryptedData.Length < 32) // Min. 16 Bytes Salt + 16 Bytes IV
            throw new CryptographicException("Encrypted data is invalid (too short)");

        try
        {
            // A missing file throws FileNotFoundException, and the check below also rejects a
            // zero-length file. Both are wrapped by the catch.
            var entropy = GetEntropyKey(_scope);
            if (entropy == null || entropy.Length == 0)
                throw new InvalidOperationException("Entropy key not found");

            using var aes = Aes.Create();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            // Salt und IV extrahieren
            var salt = new byte[16];
            var iv = new byte[16];
            // For example, a 64-byte input leaves 32 ciphertext bytes.
            var cipherBytes = new byte[encryptedData.Length - 32];

            Buffer.BlockCopy(encryptedData, 0, salt, 0, 16);
            Buffer.BlockCopy(encryptedData, 16, iv, 0, 16);
            Buffer.BlockCopy(encryptedData, 32, cipherBytes, 0, cipherBytes.Length);

            // Schlüssel ableiten
            using (var derivation = new Rfc2898DeriveBytes(entropy, salt, 20000, HashAlgorithmName.SHA256))
            {
                aes.Key = derivation.GetBytes(32);
                aes.IV = iv;
            }

            // Entschlüsselung mit MemoryStream
            using (var decryptor = aes.CreateDecryptor())
            using (var memStream = new MemoryStream(cipherBytes))
            using (var cryptoStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
            using (var outputStream = new MemoryStream())
            {
                // A wrong entropy file or altered bytes typically fail here at the padding check.
                cryptoStream.CopyTo(outputStream);
                return outputStream.ToArray();
            }
        }
        catch (Exception ex)
        {
            throw new CryptographicException($"Error during cross-platform decryption: {ex.Message}", ex);
        }
    }

    /// <summary>
    /// An existing file is returned as-is, whatever its length. Only Protect calls this.
    /// </summary>
    private byte[] GetOrCreateEntropyKey(SecretScope scope)
    {
        var entropyPath = GetEntropyFilePath(scope);

        if (File.Exists(entropyPath))
        {
            return File.ReadAllBytes(entropyPath);
        }

        // Verzeichnis erstellen falls nötig
        var dir = Path.GetDirectoryName(entropyPath);
        // On non-Windows the directory is created with owner-only read, write and execute.
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
        {
            if (IsWindows)
                Directory.CreateDirectory(dir);
            else
                Directory.CreateDirectory(dir, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        // Auf Linux an System-Schlüssel-Ablage denken
        if (IsLinux && scope == SecretScope.LocalMachine)
        {
            _logger?.LogInformation("Note: Root permissions may be required for machine-wide keys.");
        }

        // Neue Entropie generieren
        var entropy = new byte[32];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(entropy);
        }

        // Because the file is opened with CreateNew, a file created by another process after the
        // Exists check raises IOException instead of being overwritten.
        WriteKeyFile(entropyPath, entropy);

        // Auf Linux: Hinweis auf Dateiberechtigungen
        if (IsLinux)
        {
            _logger?.LogWarning("Warning: Please set file permissions as needed for Linux.");
        }

        return entropy;
    }

    private static void WriteKeyFile(string path, byte[] key)
    {
        var options = new FileStreamOptions
        {
            Mode = FileMode.CreateNew,
            Access = FileAccess.Write,
            Share = FileShare.None
        };
        // Owner read and write only. The mode applies only when the file is created.
        if (!IsWindows)
            options.UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite;

        using var stream = new FileStream(path, options);
        stream.Write(key, 0, key.Length);
    }

    private static byte[] GetEntropyKey(SecretScope scope)
    {
        var path = GetEntropyFilePath(scope);

        if (!File.Exists(path))
            throw new FileNotFoundException($"Entropy key file not found: {path}");

        return File.ReadAllBytes(path);
    }

    /// <summary>
    /// For example, CurrentUser on Linux resolves to ~/.config/.secret-keys/user_entropy.key, and
    /// LocalMachine to /var/lib/secret-keys/machine_entropy.key.
    /// </summary>
    private static string GetEntropyFilePath(SecretScope scope)
    {
        if (scope == SecretScope.CurrentUser)
        {
            // Benutzerspezifisch - plattformübergreifend
            var baseDir = IsWindows
                ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");

            return Path.Combine(baseDir, KEY_DIRECTORY_USER, ENTROPY_FILE_USER);
        }
        else
        {
            // Maschinenspezifisch
            var baseDir = IsWindows
                ? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                : KEY_DIRECTORY_MACHINE;

            return Path.Combine(baseDir, ENTROPY_FILE_MACHINE);
        }
    }
}
