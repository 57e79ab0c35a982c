/*
 * Implements IFileSystem by forwarding each call directly to the System.IO File and Directory
 * methods.
 */
using Alvezo.Modules.Feature.Https;

namespace Alvezo.Modules.Feature.Https.HttpsCommand
{
    public class FileSystem : IFileSystem
    {
        public IEnumerable<string> EnumerateFiles(string clientCertPath, string pattern)
        {
            // Enumerates lazily and searches only the top directory, matching the pattern against
            // file names.
            return Directory.EnumerateFiles(clientCertPath, pattern);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// The byte array from File.ReadAllBytes converts implicitly to a span over the whole file.
        /// </summary>
        public Span<byte> ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void WriteAllBytes(string path, Span<byte> data)
        {
            // File.Create truncates any existing file, so it ends up holding exactly the span's
            // bytes; the using declaration closes the stream once the method returns.
            using var stream = File.Create(path);
            stream.Write(data);
        }

        public void WriteAllText(string path, string content)
        {
            File.WriteAllText(path, content);
        }
    }
}
