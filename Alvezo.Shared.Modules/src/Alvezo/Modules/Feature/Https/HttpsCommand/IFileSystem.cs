namespace Alvezo.Modules.Feature.Https.HttpsCommand
{
    /// <summary>
    /// Interface for platform-independent file system operations.
    /// Allows for easy mocking and testing of file system interactions.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Checks whether the file specified in <paramref name="path"/> exists.
        /// </summary>
        /// <param name="path">The directory or file name to check.</param>
        /// <returns><b>true</b> if the path refers to an existing file or directory on disk, <b>false</b> otherwise.</returns>
        bool Exists(string path);

        /// <summary>
        /// Reads the contents of the file specified by <paramref name="path"/> as a string.
        /// </summary>
        /// <param name="path">The file to read.</param>
        /// <returns>The entire file contents as a string.</returns>
        string ReadAllText(string path);

        /// <summary>
        /// Writes the specified string to a file at the given path.
        /// If the file already exists, its contents will be overwritten.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="content">The string content to write.</param>
        void WriteAllText(string path, string content);

        /// <summary>
        /// Reads the contents of the file specified by <paramref name="path"/> as a byte array.
        /// </summary>
        /// <param name="path">The file to read.</param>
        /// <returns>The entire file contents as a span of bytes.</returns>
        Span<byte> ReadAllBytes(string path);

        /// <summary>
        /// Writes a span of bytes to a file at the given path.
        /// If the file already exists, its contents will be overwritten.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="data">The byte span to write.</param>
        void WriteAllBytes(string path, Span<byte> data);

        /// <summary>
        /// Enumerates files in the specified client certificate path matching the given pattern.
        /// </summary>
        /// <param name="clientCertPath">The directory to search in.</param>
        /// <param name="pattern">The search pattern (e.g. "*.pfx").</param>
        /// <returns>An enumerable collection of file paths.</returns>
        IEnumerable<string> EnumerateFiles(string clientCertPath, string pattern);
    }
}
