using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Alvezo.Modules.Feature.MachineSettings.Paths;

/// <summary>
/// Contains path configuration for machine settings files.
/// </summary>
public class MachineSettingsPaths
{
    private readonly string _applicationName;
    private readonly string _programDataBasePath;
    private readonly string _installationBasePath;

    /// <summary>
    /// Initializes a new instance of <see cref="MachineSettingsPaths"/> with default values.
    /// </summary>
    public MachineSettingsPaths()
        : this(GetDefaultApplicationName())
    {
    }

    /// <summary>
    /// Initializes a new instance of <see cref="MachineSettingsPaths"/> with the specified application name.
    /// </summary>
    /// <param name="applicationName">The name of the application.</param>
    public MachineSettingsPaths(string applicationName)
    {
        // Whitespace-only names are rejected here because trimming after sanitizing would
        // otherwise leave an empty path component.
        if (string.IsNullOrWhiteSpace(applicationName))
            throw new ArgumentException("Application name cannot be null or empty.", nameof(applicationName));

        // Invalid file-name characters become underscores before the name is used as a directory,
        // so a name like "My:App" yields the folder "My_App"; trimming happens after replacement.
        _applicationName = SanitizePathComponent(applicationName);
        // Both base paths are resolved once at construction, so later changes to the working
        // directory do not move the files.
        _programDataBasePath = GetProgramDataBasePath();
        _installationBasePath = GetInstallationBasePath();
    }

    /// <summary>
    /// Gets the application name used for path construction.
    /// </summary>
    public string ApplicationName => _applicationName;

    /// <summary>
    /// Gets the full path to the machine settings directory in ProgramData.
    /// </summary>
    public string ProgramDataApplicationPath => Path.Combine(_programDataBasePath, _applicationName);

    /// <summary>
    /// Gets the full path to the machine settings file (appsettings.machine.json).
    /// This file contains machine-specific configuration overrides.
    /// </summary>
    public string MachineSettingsFilePath => Path.Combine(ProgramDataApplicationPath, "appsettings.machine.json");

    /// <summary>
    /// Gets the full path to the machine settings template file.
    /// This template is used to initialize machine settings on first run.
    /// </summary>
    public string TemplateFilePath => Path.Combine(ProgramDataApplicationPath, "appsettings.machine.json.template");

    /// <summary>
    /// Gets the installation base path where the application is installed.
    /// </summary>
    public string InstallationBasePath => _installationBasePath;

    /// <summary>
    /// Gets the full path to the original/base appsettings.json file in the installation directory.
    /// This is the default configuration shipped with the application.
    /// </summary>
    public string OriginalAppSettingsPath => Path.Combine(_installationBasePath, "appsettings.json");

    /// <summary>
    /// Ensures the ProgramData directory exists, creating it if necessary.
    /// </summary>
    public void EnsureDirectoryExists()
    {
        // CreateDirectory already succeeds when the directory exists; the check just skips a
        // redundant call.
        if (!Directory.Exists(ProgramDataApplicationPath))
        {
            Directory.CreateDirectory(ProgramDataApplicationPath);
        }
    }

    /// <summary>
    /// Checks if the machine settings file exists.
    /// </summary>
    public bool MachineSettingsExists => File.Exists(MachineSettingsFilePath);

    /// <summary>
    /// Checks if the template file exists.
    /// </summary>
    public bool TemplateExists => File.Exists(TemplateFilePath);

    /// <summary>
    /// Checks if the original appsettings.json file exists in the installation directory.
    /// </summary>
    public bool OriginalAppSettingsExists => File.Exists(OriginalAppSettingsPath);

    /// <summary>
    /// Gets the last write time of the original appsettings.json file.
    /// </summary>
    public DateTime? GetOriginalAppSettingsLastWriteTime()
    {
        if (!OriginalAppSettingsExists) return null;
        // Times are UTC so comparisons stay stable across time-zone or daylight-saving changes.
        return File.GetLastWriteTimeUtc(OriginalAppSettingsPath);
    }

    /// <summary>
    /// Gets the last write time of the template file.
    /// </summary>
    public DateTime? GetTemplateLastWriteTime()
    {
        if (!TemplateExists) return null;
        // Returns null rather than a sentinel time when the template is absent, so callers must
        // handle a missing file explicitly.
        return File.GetLastWriteTimeUtc(TemplateFilePath);
    }

    private static string GetDefaultApplicationName()
    {
        // Try to get from the entry assembly name
        var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        var assemblyName = assembly?.GetName().Name;
        
        if (string.IsNullOrWhiteSpace(assemblyName))
        {
            // Fallback to process name
            assemblyName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        }
        
        // The null-coalescing fallback only applies if the process name is itself null; an empty
        // process name passes through unchanged.
        return assemblyName ?? "UnknownApplication";
    }

    private static string GetProgramDataBasePath()
    {
        // On Linux and macOS the base is a fixed system directory, so writing there normally needs
        // elevated rights, unlike per-user folders.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Windows: C:\ProgramData
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // Linux: /etc/{appname}/
            return "/etc";
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            // macOS: /Library/Application Support/{appname}/
            return "/Library/Application Support";
        }
        
        // Fallback
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    }

    private static string GetInstallationBasePath()
    {
        // The application base directory is the app's own folder, both when started through a
        // shared host executable and for single-file apps.
        var baseDirectory = AppContext.BaseDirectory;
        if (!string.IsNullOrEmpty(baseDirectory))
        {
            return Path.TrimEndingDirectorySeparator(baseDirectory);
        }

        // Fallback when no base directory is known: the main module's folder, then the entry
        // assembly's folder.
        var processPath = System.Diagnostics.Process.GetCurrentProcess()?.MainModule?.FileName;
        if (!string.IsNullOrEmpty(processPath))
        {
            // Path.GetDirectoryName returns null for a root path, which falls back to the working
            // directory.
            return Path.GetDirectoryName(processPath) ?? Directory.GetCurrentDirectory();
        }
        
        // Try to get from the entry assembly location
        var entryAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        var assemblyLocation = entryAssembly?.Location;
        
        if (!string.IsNullOrEmpty(assemblyLocation))
        {
            return Path.GetDirectoryName(assemblyLocation) ?? Directory.GetCurrentDirectory();
        }
        
        // Fallback to current directory
        return Directory.GetCurrentDirectory();
    }

    /// <summary>
    /// Only file-name characters are replaced, so directory separators are also turned into
    /// underscores and the name always stays a single path segment.
    /// </summary>
    private static string SanitizePathComponent(string name)
    {
        // Remove any invalid path characters
        var invalidChars = Path.GetInvalidFileNameChars();
        foreach (var c in invalidChars)
        {
            name = name.Replace(c, '_');
        }
        return name.Trim();
    }
}
