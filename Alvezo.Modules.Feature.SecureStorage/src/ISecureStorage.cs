/*
 * Declares an asynchronous contract for writing, reading, deleting and checking the existence of
 * byte data by relative file path.
 */
using System.Threading.Tasks;

namespace Alvezo.Modules.Feature.SecureStorage
{
    public interface ISecureStorage
    {
        Task WriteAsync(string relativefilePath, byte[] data);
        Task<byte[]> ReadAsync(string relativefilePath);
        Task DeleteAsync(string relativefilePath);
        Task<bool> FileExistsAsync(string relativefilePath);
        string RootPath { get; }
    }
}
