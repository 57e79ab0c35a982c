using Microsoft.Extensions.Logging;

namespace Alvezo.Metadata.Utilities;

/// <summary>
/// Shared helpers for persisting codec images to disk for diagnostic preview.
/// Files land at <c>{ImageDumpPath}/{SanitizedCameraIdentification}/</c> with
/// names like <c>{yyyyMMdd_HHmmssfff}_{imageType}.{ext}</c>. Failures are
/// logged at Warning level and swallowed — dumping is purely diagnostic and
/// must never fail a caller.
/// </summary>
public static class ImageDumpHelper
{
    /// <summary>
    /// Expands the placeholders {programdata}, {userprofile}, and {temp} into their
    /// respective folder paths and resolves the result to a full file system path.
    /// </summary>
    public static string ResolvePath(string configuredPath)
    {
        // Placeholders are matched case-sensitively; any other text is kept and the result made
        // absolute relative to the current directory.
        string resolved = configuredPath
            .Replace("{programdata}",  Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData))
            .Replace("{userprofile}",  Environment.GetFolderPath(Environment.SpecialFolder.UserProfile))
            .Replace("{temp}",         Path.GetTempPath());

        return Path.GetFullPath(resolved);
    }

    /// <summary>
    /// Replaces characters that are illegal in Windows/Linux file names with underscores.
    /// </summary>
    public static string SanitizeName(string name)
    {
        // Runs of invalid characters become a single underscore and leading or trailing ones are
        // dropped, e.g. "cam:01/a" gives "cam_01_a".
        char[] invalid = Path.GetInvalidFileNameChars();
        return string.Join("_", name.Split(invalid, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Serializes <paramref name="image"/> into <c>{ImageDumpPath}/{SanitizedCameraIdentification}/{yyyyMMdd_HHmmssfff}_{imageType}.{ext}</c>.
    /// The camera subdirectory keeps per-camera dumps separate so the user can
    /// diff behavior across runs without scanning unrelated frames.
    /// </summary>
    public static bool DumpMp4ToFile(
        ObjectTrackerConfig config,
        DateTimeOffset timestamp,
        ReadOnlyMemory<byte> image,
        string imageType,
        string cameraIdentification,
        string objectId,
        ILogger logger)
    {
        // Returns false without touching the disk when dumping is off or the image is empty.
        if (!config.EnableImageDumping || image.Length == 0)
        {
            return false;
        }

        try
        {
            string basePath = ResolvePath(config.ImageDumpPath);
            string imageDumpCamDir = SanitizeName(cameraIdentification);
            string outDir = Path.Combine(basePath, imageDumpCamDir);

            // Creates the per-camera folder on demand; this does nothing if it already exists.
            Directory.CreateDirectory(outDir);

            // A non-null object id replaces the timestamp in the name, so later dumps for the same
            // object and image type overwrite earlier ones.
            string fileName = objectId is not null ? $"{objectId}_{imageType}.{config.ImageFileExtension}" : $"{timestamp:yyyyMMdd_HHmmssfff}_{imageType}.{config.ImageFileExtension}";
            string outPath = Path.Combine(outDir, fileName);

            // Copies the bytes into a new array because WriteAllBytes needs a byte array.
            File.WriteAllBytes(outPath, image.ToArray()); 

            if (logger.IsEnabled(LogLevel.Trace))
            {
                logger.LogTrace($"[DUMP] {outPath} ({image.Length} bytes)");
            }

            return true;
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, $"[DUMP] Failed to write {imageType} image for {cameraIdentification}");
            return false;
        }
    }
}
