/*
 * Contract for loading editable settings from a path, a stream, or appsettings.json in the working
 * directory.
 */
namespace Alvezo.Modules.DefaultServices.Ports;

using System.IO;

public interface IAppSettingsWriter
{
    /// <summary>
    /// Evaluated on each access, so it follows later changes of the current directory.
    /// </summary>
    static string DefaultPath => Path.Combine(Directory.GetCurrentDirectory(), "appsettings.json");

    IAppSettingsConfig LoadFromFile(string filePath);

    IAppSettingsConfig Load(Stream stream);

    IAppSettingsConfig LoadDefaultFile();
}
