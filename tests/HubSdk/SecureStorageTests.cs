using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging.Abstractions;

namespace BackEnd.Tests.HubSdk;

public class SecureStorageTests
{
    [Fact]
    public async Task Value_round_trips_through_the_encrypted_file()
    {
        var storage = new SecureStorageCurrentUser(NullLogger<SecureStorageCurrentUser>.Instance);
        var name = Path.Combine("tests", Guid.NewGuid() + ".bin");
        var secret = Encoding.UTF8.GetBytes("service-token-value");

        await storage.WriteAsync(name, secret);
        try
        {
            var file = Path.Combine(storage.RootPath, name);
            Assert.True(File.Exists(file));
            var onDisk = await File.ReadAllBytesAsync(file);
            Assert.False(onDisk.AsSpan().IndexOf(secret) >= 0);
            Assert.Equal(secret, await storage.ReadAsync(name));

            // A cut file no longer decrypts.
            await File.WriteAllBytesAsync(file, onDisk[..20]);
            await Assert.ThrowsAsync<CryptographicException>(() => storage.ReadAsync(name));
        }
        finally
        {
            await storage.DeleteAsync(name);
        }
        Assert.False(await storage.FileExistsAsync(name));
        await Assert.ThrowsAsync<FileNotFoundException>(() => storage.ReadAsync(name));
    }
}
