namespace Alvezo.Modules.DefaultServices.Ports;

/// <summary>
/// Access to a JSON settings document that can be read, changed and written back.
/// </summary>
public interface IAppSettingsConfig
{
    /// <summary>
    ///     Gets the name of the file. Maybe empty when no file is in use.
    /// </summary>
    /// <value>The name of the file.</value>
    string FileName { get; }

    /// <summary>
    ///     Adds/Updates a key/value pair in the compositioned json config object.
    ///     It searches the property and change it's value.
    ///     Keys path has no restrictions because there will be a search throughout the hierarchical structure
    /// </summary>
    bool AddOrUpdate(string key, string value);

    /// <summary>
    /// Integer overload of the string AddOrUpdate above.
    /// </summary>
    bool AddOrUpdate(string key, int value);

    /// <summary>
    ///     Saves to the specified file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <returns></returns>
    bool SaveAs(string filePath);

    /// <summary>
    ///     Saves to the specified stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <returns></returns>
    bool SaveTo(Stream stream);

    /// <summary>
    ///     Saves this instance.
    /// </summary>
    /// <returns></returns>
    bool Save();

    /// <summary>
    /// Reads a value by key; ExistsValue can be used first to check whether the key is present.
    /// </summary>
    string GetString(string key);
    int GetInteger(string key);

    bool ExistsValue(string key);

    /// <summary>
    /// Returns the whole current settings document as JSON text.
    /// </summary>
    string GetJson();
}
