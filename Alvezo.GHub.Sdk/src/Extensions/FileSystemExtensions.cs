/*
 * Adds string-based read and write helpers on top of the byte-oriented IFileSystem and
 * ISecureStorage APIs, converting with UTF-8 in both directions. Each helper only adds the
 * encoding step around the awaited byte call, so any storage error surfaces unchanged.
 */
using Alvezo.Modules.Feature.SecureStorage;

using System.Text;

namespace Alvezo.GHub.Sdk.Extensions;

public static class FileSystemExtensions
{
    public static async Task<string> ReadAllTextAsync(this IFileSystem fileSystem, string path)
    {
        byte[] bytes = await fileSystem.ReadAllBytesAsync(path);
        return Encoding.UTF8.GetString(bytes);
    }

    public static async Task WriteAllTextAsync(this IFileSystem fileSystem, string path, string text)
    {
        // Encoding.UTF8.GetBytes emits no byte-order mark, so the stored bytes start directly with
        // the text.
        byte[] bytes =  Encoding.UTF8.GetBytes(text);
        await fileSystem.WriteAllBytesAsync(path, bytes);
    }

    public static async Task<string> ReadAllTextAsync(this ISecureStorage secureStorage, string relativePath)
    {
        byte[] bytes = await secureStorage.ReadAsync(relativePath);
        return Encoding.UTF8.GetString(bytes);
    }

    public static async Task WriteAllTextAsync(this ISecureStorage secureStorage, string relativePath, string text)
    {
        byte[] bytes =  Encoding.UTF8.GetBytes(text);
        await secureStorage.WriteAsync(relativePath, bytes);
    }
}
