/*
 * Describes the disk operations SecureStorage depends on, so callers can supply their own
 * implementation. The protected read and write pair adds encryption on top of raw byte access.
 */
using System.Security.Cryptography;
using System.Threading.Tasks;

public interface IFileSystem
{
    Task WriteAllBytesAsync(string path, byte[] bytes);
    Task<byte[]> ReadAllBytesAsync(string path);    
    Task DeleteFileAsync(string path);    
    bool FileExists(string path);
    void CreateDirectory(string path);
    bool DirectoryExists(string path);
    Task WriteProtectedDataAsync(string path, byte[] data, DataProtectionScope scope);
    Task<byte[]> ReadProtectedDataAsync(string path, DataProtectionScope scope);
}
