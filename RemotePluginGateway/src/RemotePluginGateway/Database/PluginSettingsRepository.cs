/*
 * Keeps a plugin's device connection password encrypted at rest. Each write path encrypts the
 * password on the caller's objects, passes them to the base repository, then decrypts them again,
 * and each read path decrypts what LiteDB returns. Encryption lives in extension methods that use
 * Windows DPAPI on Windows and an ASP.NET Core data protector elsewhere, so stored values are tied
 * to that platform's keys. Failures are written to the console and leave an empty password.
 */
using System.Security.Cryptography;
using System.Text;
using LiteDB;
using Microsoft.AspNetCore.DataProtection;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.Database;

using IDataProtector = Microsoft.AspNetCore.DataProtection.IDataProtector;

public class PluginSettingsRepository : BaseRepository<DbPluginSettings, Guid>, IPluginSettingsRepository
{
    public PluginSettingsRepository(ILiteDatabase db) : base(db)
    {
        Collection.EnsureIndex(x => x.PluginId, false);
    }

    public override DbPluginSettings Create(DbPluginSettings item)
    {
        item.Encrypt();

        // The base Create reads the stored document back, so the result still holds ciphertext and
        // is decrypted separately from the caller's item.
        var result = base.Create(item);

        item.Decrypt();
        result.Decrypt();

        return result;
    }

    public override IEnumerable<DbPluginSettings> All()
    {
        // Materialized with ToList so the decrypted objects are the ones returned; re-enumerating
        // a lazy query would read ciphertext again.
        var result = base.All().ToList();

        foreach (var setting in result)
        {
            setting.Decrypt();
        }

        return result;
    }

    public override DbPluginSettings? FindById(Guid id)
    {
        var result = base.FindById(id);
        // A missing id gives null, which is returned without decrypting.
        result?.Decrypt();

        return result;
    }

    public override bool Update(DbPluginSettings item)
    {
        item.Encrypt();

        var result = base.Update(item);

        item.Decrypt();

        return result;
    }

    public override bool CreateOrUpdate(DbPluginSettings item)
    {
        item.Encrypt();

        var result = base.CreateOrUpdate(item);

        item.Decrypt();

        return result;
    }

    public override IEnumerable<DbPluginSettings> CreateMany(IEnumerable<DbPluginSettings> items)
    {
        foreach (DbPluginSettings setting in items)
        {
            setting.Encrypt();
        }

        var result = base.CreateMany(items);

        foreach (var setting in items)
        {
            setting.Decrypt();
        }

        return result;
    }

    public override int UpdateMany(IEnumerable<DbPluginSettings> items)
    {
        foreach (DbPluginSettings setting in items)
        {
            setting.Encrypt();
        }

        var result = base.UpdateMany(items);

        foreach (var setting in items)
        {
            setting.Decrypt();
        }

        return result;
    }
}

public static class PluginSettingsRepoExtensions
{
    /// <summary>
    /// Created once on first non-Windows use and reused in both directions, so protect and
    /// unprotect share one purpose.
    /// </summary>
    static IDataProtectionProvider? _provider;
    static IDataProtector? _protector;

    public static void Encrypt(this DbPluginSettings settings)
    {
        settings.DeviceSettings.ConnectionSettings.Password = EncryptString(settings.DeviceSettings.ConnectionSettings.Password);
    }

    public static void Decrypt(this DbPluginSettings settings)
    {
        settings.DeviceSettings.ConnectionSettings.Password = DecryptString(settings.DeviceSettings.ConnectionSettings.Password);
    }

    static void InitProtector(out IDataProtector protector)
    {
        // Provider named after the executing assembly, falling back to RemotePluginGateway; the
        // name and purpose must stay the same for earlier ciphertext to remain readable.
        _provider ??= DataProtectionProvider.Create(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name ?? "RemotePluginGateway");
        _protector ??= _provider.CreateProtector("Camera Password");

        protector = _protector;
    }

    static string EncryptString(string stringToEncrypt)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                // UTF-16 bytes are protected with the LocalMachine scope, so any account on this
                // machine can unprotect them; the result is stored as Base64.
                byte[] data = Encoding.Unicode.GetBytes(stringToEncrypt);
                byte[] encData = ProtectedData.Protect(data, null, DataProtectionScope.LocalMachine);
                string encryptedString = Convert.ToBase64String(encData);

                return encryptedString;
            }
            else
            {
                InitProtector(out var protector);
                return protector.Protect(stringToEncrypt);
            }
        }
        catch (CryptographicException e)
        {
            Console.WriteLine("Data Encryption Failed. " + e.Message);
            // Failure yields an empty string, which then replaces the password.
            return string.Empty;
        }
    }

    static string DecryptString(string stringToDecrypt)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                // Reverses EncryptString: Base64 to bytes, DPAPI unprotect, then UTF-16 decode.
                byte[] data = Convert.FromBase64String(stringToDecrypt);
                byte[] decData = ProtectedData.Unprotect(data, null, DataProtectionScope.LocalMachine);
                string decryptedString = Encoding.Unicode.GetString(decData);

                return decryptedString;
            }
            else
            {
                InitProtector(out var protector);
                return protector.Unprotect(stringToDecrypt);
            }
        }
        catch (CryptographicException e)
        {
            Console.WriteLine("Data Decryption Failed. " + e.Message);
            return string.Empty;
        }
    }
}
