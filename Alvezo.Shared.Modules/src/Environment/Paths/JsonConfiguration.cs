/*
 * Builds a layered configuration from appsettings.json files, a machine-specific settings file in
 * a shared data folder, environment variables and an optional certificate location override.
 * AddDefaultJsonConfigurations calls AddAppsettings for up to three directories. Each call adds
 * the base file, the Development file when ASPNETCORE_ENVIRONMENT says so, and the machine
 * settings file; it then applies the certificate override and adds environment variables, so later
 * sources win on equal keys. The static MachineSettings options steer the machine settings step
 * and are read on every call, so they must be set before building. Failures in the machine
 * settings step are logged and never stop configuration loading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography;

namespace Alvezo.Shared.Modules.Environment.Paths
{
    public static class JsonConfiguration
    {
        /// <summary>
        /// Command-line switches and UPDATE_CERT_LOCATION values that request a certificate store
        /// location. Matching ignores case, and the chosen value is written under every key named
        /// Location.
        /// </summary>
        private const string LocalMachineArg = "--update-cert-location-to=localmachine";
        private const string CurrentUserArg = "--update-cert-location-to=currentuser";
        private const string LocalMachineEnv = "localmachine";
        private const string CurrentUserEnv = "currentuser";
        private const string LocationKey = "Location";
        private const string LocalMachine = "LocalMachine";
        private const string CurrentUser = "CurrentUser";

        #region machine settings configuration
        /// <summary>
        /// Gets or sets the machine settings configuration
        /// </summary>
        public static MachineSettingsConfiguration MachineSettings { get; set; } = new MachineSettingsConfiguration();

        /// <summary>
        /// Options read by AddMachineSettings and GetMachineSettingsApplicationName while sources
        /// are added; changing them later does not alter sources already in a builder.
        /// </summary>
        public class MachineSettingsConfiguration
        {
            /// <summary>
            /// Application name for machine settings (default: Assembly name)
            /// </summary>
            public string? ApplicationName { get; set; } = null;

            /// <summary>
            /// Enable/disable machine settings loading (default: true)
            /// </summary>
            public bool Enabled { get; set; } = true;

            /// <summary>
            /// Auto-create empty appsettings.machine.json with "{" if not exists (default: true)
            /// </summary>
            public bool AutoInitialize { get; set; } = true;

            /// <summary>
            /// Auto-sync appsettings.machine.json.template from installation appsettings.json (default: true)
            /// </summary>
            public bool AutoSyncTemplate { get; set; } = true;
        }
        #endregion


        /// <summary>
        /// Name of the environment variable checked by TraceOutputEnvTriggered.
        /// </summary>
        public static readonly string CALTARIX_CORE_ENABLE_TRACING = "CALTARIX_CORE_ENABLE_TRACING";

        /// <summary>
        /// True only when ASPNETCORE_ENVIRONMENT equals Development, ignoring case; an unset or
        /// empty variable yields false.
        /// </summary>
        private static bool IsDevelopment()
        {
            bool result = false;

            var environmentVariable = System.Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
            if (!string.IsNullOrEmpty(environmentVariable))
            {
                result = environmentVariable.ToLowerInvariant().Equals(Environments.Development.ToLowerInvariant());
            }

            return result;
        }

        /// <summary>
        /// Adds one directory's configuration layer. A null or whitespace path adds nothing at all,
        /// not even the machine settings or the environment variables.
        /// </summary>
        private static void AddAppsettings(string? path, IConfigurationBuilder builder, ILogger? logger)
        {
            if (string.IsNullOrWhiteSpace(path)) return;

                const string appsettings = "appsettings.json";
                AddFile(path, builder, logger, appsettings);

                if (IsDevelopment())
                {
                    const string appsettingsDev = "appsettings.Development.json";
                    AddFile(path, builder, logger, appsettingsDev);
                }

            // Add machine settings with highest priority (after environment-specific files)
            if (MachineSettings.Enabled)
            {
                AddMachineSettings(builder, logger);
            }

            // Runs after the files are added because the override rewrites the configuration built
            // from every source present so far. Environment variables come after it so they still
            // override the rewritten values.
            CheckEnvOrCommandLineCommandsToUpdateCertLocation(builder, logger);

            // Added again on each AddAppsettings call, so environment values stay above the files
            // of every directory layer added so far.
            builder.AddEnvironmentVariables();
        }

        /// <summary>
        /// Picks a certificate location from the command line and UPDATE_CERT_LOCATION, then
        /// replaces all builder sources with one snapshot in which every Location key holds that
        /// value. When commandLineParamsExternally is given, it replaces the process arguments.
        /// With no matching switch or variable, the builder is left untouched.
        /// </summary>
        public static void CheckEnvOrCommandLineCommandsToUpdateCertLocation(IConfigurationBuilder builder, ILogger? logger, string[]? commandLineParamsExternally=null)
        {
            var updateLocationDirective = System.Environment.GetEnvironmentVariable("UPDATE_CERT_LOCATION");

            // GetCommandLineArgs includes the program path as its first element, which never
            // equals either switch.
            var args = commandLineParamsExternally ?? System.Environment.GetCommandLineArgs();
            string? overrideLocation = null;

            foreach (var arg in args)
            {
                switch (arg)
                {
                    case var _ when arg.Equals(LocalMachineArg, StringComparison.OrdinalIgnoreCase):
                        overrideLocation = LocalMachine;
                        logger?.LogInformation("Override cert location command line argument detected: {LocalMachineArg}", LocalMachineArg);
                        break;
                    case var _ when arg.Equals(CurrentUserArg, StringComparison.OrdinalIgnoreCase):
                        overrideLocation = CurrentUser;
                        logger?.LogInformation("Override cert location command line argument detected: {CurrentUserArg}", CurrentUserArg);
                        break;
                }

                // The first matching switch wins, and later arguments are not read.
                if (overrideLocation != null) break;
            }

            // The environment variable is checked after the arguments and overrides them: a
            // localmachine switch together with UPDATE_CERT_LOCATION=currentuser ends as
            // CurrentUser. Any other value of the variable is ignored.
            if (updateLocationDirective?.Equals(LocalMachineEnv, StringComparison.OrdinalIgnoreCase) ?? false)
            {
                overrideLocation = LocalMachine;
                logger?.LogInformation("Environment variable - overriding certificate location to LocalMachine");
            }
            else if (updateLocationDirective?.Equals(CurrentUserEnv, StringComparison.OrdinalIgnoreCase) ?? false)
            {
                overrideLocation = CurrentUser;
                logger?.LogInformation("Environment variable - overriding certificate location to CurrentUser");
            }

            if (!string.IsNullOrEmpty(overrideLocation))
            {
                // Building reads every current source once, so the rewritten configuration is a
                // fixed snapshot of the values at this moment.
                var config = builder.Build();
                // Update all location values in the configuration
                var modifiedConfig = UpdateLocationValues(config, LocationKey, overrideLocation);

                // Clearing drops the original providers, including the reloadOnChange of the
                // machine settings file. Sources added afterwards still sit on top of the
                // snapshot.
                builder.Sources.Clear();
                builder.AddConfiguration(modifiedConfig);
            }
        }


        /// <summary>
        /// Flattens the configuration into colon-separated key/value pairs with the Location values
        /// replaced, then builds a new in-memory configuration from those pairs.
        /// </summary>
        private static IConfiguration UpdateLocationValues(IConfiguration configuration, string targetKey, string newValue)
        {
            var memoryCollection = new List<KeyValuePair<string, string?>>();
            TraverseAndUpdate(configuration, targetKey, newValue, string.Empty, memoryCollection);

            var result = new ConfigurationBuilder()
                .AddInMemoryCollection(memoryCollection)
                .Build();

            return result;
        }

        /// <summary>
        /// Depth-first walk that appends one pair per leaf to memoryCollection, keyed by the full
        /// colon path. For example, Certificates:Signing:Location=CurrentUser and
        /// Certificates:Signing:Name=web with newValue LocalMachine give
        /// Certificates:Signing:Location=LocalMachine, while the Name pair stays unchanged.
        /// </summary>
        private static void TraverseAndUpdate(
            IConfiguration configuration,
            string targetKey,
            string newValue,
            string currentPath,
            IList<KeyValuePair<string, string?>> memoryCollection)
        {

            foreach (var section in configuration.GetChildren())
            {
                // Build the full path for current section
                string fullPath = string.IsNullOrEmpty(currentPath)
                    ? section.Key
                    : $"{currentPath}:{section.Key}";

                // A key named Location matches at any depth, ignoring case. If that section has
                // children, the whole subtree is collapsed to the single new value.
                if (section.Key.Equals(targetKey, StringComparison.OrdinalIgnoreCase))
                {
                    memoryCollection.Add(new KeyValuePair<string, string?>(fullPath, newValue));
                }
                else if (section.Value == null) // This is an object, not a leaf value
                {
                    // Recurse into children with updated path
                    TraverseAndUpdate(section, targetKey, newValue, fullPath, memoryCollection);
                }
                else
                {
                    // Leaf values are copied as they are. A section with a null value and no
                    // children adds no pair, because its recursion finds nothing.
                    memoryCollection.Add(new KeyValuePair<string, string?>(fullPath, section.Value));
                }
            }
        }

        /// <summary>
        /// Adds one named JSON file from path as optional, so a missing file is skipped instead of
        /// failing the build; the existence check only feeds the trace log.
        /// </summary>
        private static void AddFile(string? path, IConfigurationBuilder builder, ILogger? logger, string appsettings)
        {
            var filePath = Path.Combine(path, appsettings);
            builder.AddJsonFile(filePath, optional: true);
            if (logger != null)
            {
                var fileFoundMsg = $"Adding file: {filePath} file found: {System.IO.File.Exists(filePath)}";
                logger?.LogTrace(fileFoundMsg);
            }
        }

        /// <summary>
        /// Output is written only when CALTARIX_CORE_ENABLE_TRACING equals "true", in any case. Other
        /// values such as "1" are ignored.
        /// </summary>
        public static void TraceOutputEnvTriggered(string output)
        {
            var enableTracing = System.Environment.GetEnvironmentVariable(CALTARIX_CORE_ENABLE_TRACING);
            // An unset or empty variable returns before the comparison; the value is not trimmed,
            // so "true " with a trailing space is ignored.
            if (string.IsNullOrEmpty(enableTracing)) return;

            if (enableTracing.ToLower().Equals("true"))
            {
                Trace.WriteLine(output);
            }
        }

        /// <summary>
        /// Layers appsettings from this library's assembly directory, then the working directory,
        /// then the executable's directory, and skips a directory when the comparisons below find
        /// it equal to one already added. Sources from later directories override earlier ones.
        /// </summary>
        public static void AddDefaultJsonConfigurations(this IConfigurationBuilder config, ILogger? logger = null)
        {
            var currentWorkingDirectory = Directory.GetCurrentDirectory();
            // GetExecutingAssembly is the assembly that contains this code, so this is the
            // directory of this library, which is not necessarily the application's own directory.
            var assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var fullPath = Process.GetCurrentProcess().MainModule?.FileName;
            var processLocation = !string.IsNullOrEmpty(fullPath) ?
                Path.GetDirectoryName(fullPath):
                string.Empty;

            AddAppsettings(assemblyLocation, config, logger);
            var outDevJson = $"Added appsettings.(dev).json path: {assemblyLocation}";
            LogAndTraceoutput(logger, outDevJson);

            // This is a plain string comparison, so paths that differ only by case or by a
            // trailing separator count as different and are both added.
            if (currentWorkingDirectory != assemblyLocation)
            {
                var outCurDirJson = $"Added appsettings.(dev).json path: {currentWorkingDirectory}";
                logger?.LogDebug(outCurDirJson);
                LogAndTraceoutput(logger, outCurDirJson);
                AddAppsettings(currentWorkingDirectory, config, logger);
            }

            // The executable's directory is used only when it is known, differs from the assembly
            // directory, and the working directory also differs from the assembly directory. When
            // the working directory equals the assembly directory, the executable's directory is
            // skipped even if it is elsewhere.
            if (!string.IsNullOrEmpty(processLocation) && processLocation != assemblyLocation && currentWorkingDirectory != assemblyLocation)
            {
                var outPrsLocJson = $"Added appsettings.(dev).json path - exe location by process: {processLocation}";
                logger?.LogDebug(outPrsLocJson);
                LogAndTraceoutput(logger, outPrsLocJson);
                AddAppsettings(processLocation, config, logger);
            }
        }

        private static void LogAndTraceoutput(ILogger? logger, string outDevJson)
        {
            logger?.LogDebug(outDevJson);
            TraceOutputEnvTriggered(outDevJson);
        }

        /// <summary>
        /// Adds machine-specific settings from Program Data directory
        /// </summary>
        private static void AddMachineSettings(IConfigurationBuilder builder, ILogger? logger)
        {
            // Everything runs inside try, so a failure in naming, folder lookup or file access
            // only logs a warning and leaves the builder without machine settings.
            try
            {
                var machineSettingsApplicationName = GetMachineSettingsApplicationName();
                var programDataBasePath = GetProgramDataBasePath();

                // Constructed paths:
                // Directory: Program Data/<APPLICATIONNAME>
                // File: Program Data/<APPLICATIONNAME>/appsettings.machine.json
                // Template: Program Data/<APPLICATIONNAME>/appsettings.machine.json.template
                var machineSettingsDir = Path.Combine(programDataBasePath, machineSettingsApplicationName);
                // For example, on Linux with application name MyApp this resolves to
                // /etc/MyApp/appsettings.machine.json.
                var machineSettingsFile = Path.Combine(machineSettingsDir, "appsettings.machine.json");
                var machineSettingsTemplateFile = Path.Combine(machineSettingsDir, "appsettings.machine.json.template");

                // Auto-initialize: ensure directory and file exist
                if (MachineSettings.AutoInitialize)
                {
                    EnsureMachineSettingsDirectory(machineSettingsDir, machineSettingsFile, logger);
                }

                // Auto-sync template: keep template up to date with installation appsettings.json
                if (MachineSettings.AutoSyncTemplate)
                {
                    SyncMachineSettingsTemplate(machineSettingsTemplateFile, logger);
                }

                // Add the machine settings file if it exists
                if (File.Exists(machineSettingsFile))
                {
                    // reloadOnChange applies edits to the machine file while the application runs,
                    // until a certificate override replaces the sources with a snapshot.
                    builder.AddJsonFile(machineSettingsFile, optional: true, reloadOnChange: true);
                    logger?.LogDebug("Added machine settings from: {machineSettingsFile}", machineSettingsFile);
                    TraceOutputEnvTriggered($"Added machine settings from: {machineSettingsFile}");
                }
            }
            catch (Exception ex)
            {
                logger?.LogWarning(ex, "Failed to add machine settings configuration");
                TraceOutputEnvTriggered($"Warning: Failed to add machine settings: {ex.Message}");
            }
        }

        /// <summary>
        /// Gets the application name for machine settings
        /// </summary>
        private static string GetMachineSettingsApplicationName()
        {
            // Use explicit application name if configured
            if (!string.IsNullOrWhiteSpace(MachineSettings.ApplicationName))
                return SanitizePathComponent(MachineSettings.ApplicationName);

            // Otherwise use executing assembly name
            var assemblyName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly())?.GetName().Name;

            // Fallback to process name if assembly name is not available
            if (string.IsNullOrWhiteSpace(assemblyName))
            {
                assemblyName = Process.GetCurrentProcess().ProcessName;
            }

            // Falls back to the process name and then to UnknownApplication. Every result goes
            // through SanitizePathComponent because it becomes a directory name.
            return SanitizePathComponent(assemblyName ?? "UnknownApplication");
        }

        /// <summary>
        /// Gets the program data base path for the current platform
        /// </summary>
        private static string GetProgramDataBasePath()
        {
            // Linux and macOS use fixed system folders; Windows and any other platform use
            // CommonApplicationData.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var commonAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                return commonAppData;
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return "/etc";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return "/Library/Application Support";
            }
            else
            {
                // Fallback
                var commonAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                return commonAppData;
            }
        }

        /// <summary>
        /// Gets the installation base path (directory containing appsettings.json)
        /// </summary>
        private static string GetInstallationBasePath()
        {
            // The application base directory is the app's own folder, also when started through
            // the dotnet host.
            var baseDirectory = AppContext.BaseDirectory;
            // The trailing separator is removed so this result has the same form as the
            // Path.GetDirectoryName results of the other branches.
            if (!string.IsNullOrEmpty(baseDirectory))
            {
                return Path.TrimEndingDirectorySeparator(baseDirectory);
            }

            // Then the process location
            var fullPath = Process.GetCurrentProcess().MainModule?.FileName;
            if (!string.IsNullOrEmpty(fullPath))
            {
                return Path.GetDirectoryName(fullPath) ?? Directory.GetCurrentDirectory();
            }

            // Fallback to assembly location
            var assemblyPath = Assembly.GetEntryAssembly()?.Location ?? Assembly.GetExecutingAssembly().Location;
            if (!string.IsNullOrEmpty(assemblyPath))
            {
                return Path.GetDirectoryName(assemblyPath) ?? Directory.GetCurrentDirectory();
            }

            // Last resort
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Ensures machine settings directory and placeholder file exist
        /// </summary>
        private static void EnsureMachineSettingsDirectory(string machineSettingsDir, string machineSettingsFile, ILogger? logger)
        {
            // Failures such as lacking permission to create the folder are logged and swallowed,
            // so AddMachineSettings still goes on to sync the template and to load any existing
            // file.
            try
            {
                // Create directory if it doesn't exist
                if (!Directory.Exists(machineSettingsDir))
                {
                    Directory.CreateDirectory(machineSettingsDir);
                    logger?.LogDebug("Created machine settings directory: {dir}", machineSettingsDir);
                }

                // Create empty JSON file with "{" if it doesn't exist
                if (!File.Exists(machineSettingsFile))
                {
                    // Create a template with helpful comments
                    const string placeholderJson = @"{
  // Machine-specific configuration overrides
  // Only add values that differ from the defaults in appsettings.json
}
";
                    // The placeholder holds only comments, which the JSON configuration provider
                    // skips, so the file loads as an empty object and overrides nothing. An
                    // existing file is never overwritten.
                    File.WriteAllText(machineSettingsFile, placeholderJson);
                    logger?.LogDebug("Created empty machine settings file: {file}", machineSettingsFile);
                }
            }
            catch (Exception ex)
            {
                logger?.LogWarning(ex, "Failed to initialize machine settings directory");
            }
        }

        /// <summary>
        /// Synchronizes the machine settings template with installation appsettings.json
        /// </summary>
        private static void SyncMachineSettingsTemplate(string templateFile, ILogger? logger)
        {
            // Keeps appsettings.machine.json.template equal in content to the installed
            // appsettings.json; appsettings.machine.json itself is never touched here.
            try
            {
                // Get installation appsettings.json path
                var installationBaseDir = GetInstallationBasePath();
                // The source comes from GetInstallationBasePath, which can differ from the
                // directories that AddDefaultJsonConfigurations reads.
                var installationAppSettings = Path.Combine(installationBaseDir, "appsettings.json");

                // Only sync if installation file exists
                if (!File.Exists(installationAppSettings))
                    return;

                // Check if template needs updating
                var needsUpdate = !File.Exists(templateFile) ||
                                !FileHashesMatch(installationAppSettings, templateFile);

                if (needsUpdate)
                {
                    // Ensure parent directory exists
                    var templateDir = Path.GetDirectoryName(templateFile);
                    // The directory is created here as well because AutoInitialize may be off, in
                    // which case no earlier step made the folder.
                    if (!string.IsNullOrEmpty(templateDir) && !Directory.Exists(templateDir))
                    {
                        Directory.CreateDirectory(templateDir);
                    }

                    // Copy installation appsettings.json to template
                    File.Copy(installationAppSettings, templateFile, overwrite: true);
                    
                    // Copy timestamp from source to template
                    var sourceLastWrite = File.GetLastWriteTimeUtc(installationAppSettings);
                    // After the copy, the template carries the source's last write time, so both
                    // files show the same timestamp.
                    File.SetLastWriteTimeUtc(templateFile, sourceLastWrite);
                    
                    logger?.LogDebug("Synchronized template file: {templateFile}", templateFile);
                }
            }
            catch (Exception ex)
            {
                logger?.LogWarning(ex, "Failed to sync machine settings template");
            }
        }

        /// <summary>
        /// Compares two files using SHA-256 hash
        /// </summary>
        private static bool FileHashesMatch(string file1, string file2)
        {
            // Any read failure returns false, which makes the caller copy again; if that copy
            // fails, the caller's catch logs it.
            try
            {
                using var sha256 = SHA256.Create();

                byte[] hash1, hash2;
                using (var stream1 = File.OpenRead(file1))
                {
                    hash1 = sha256.ComputeHash(stream1);
                }
                using (var stream2 = File.OpenRead(file2))
                {
                    hash2 = sha256.ComputeHash(stream2);
                }

                // An unchanged installation file gives the same SHA-256 digest, so the template is
                // not rewritten.
                return hash1.SequenceEqual(hash2);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sanitizes a path component by removing invalid characters
        /// </summary>
        private static string SanitizePathComponent(string name)
        {
            // Replaces each character that is invalid in a file name with an underscore, then
            // trims whitespace; on Linux "My/App " becomes "My_App".
            var invalidChars = Path.GetInvalidFileNameChars();
            foreach (var c in invalidChars)
            {
                name = name.Replace(c, '_');
            }
            return name.Trim();
        }

        /// <summary>
        /// Gets the full path of the machine settings file for the current application
        /// </summary>
        public static string GetMachineSettingsFilePath()
        {
            // Uses the same name and base folder as AddMachineSettings, so it points at the file
            // that step creates and loads, whether or not that file exists yet.
            var machineSettingsApplicationName = GetMachineSettingsApplicationName();
            var programDataBasePath = GetProgramDataBasePath();
            return Path.Combine(programDataBasePath, machineSettingsApplicationName, "appsettings.machine.json");
        }

        /// <summary>
        /// Gets the full path of the machine settings template file for the current application
        /// </summary>
        public static string GetMachineSettingsTemplatePath()
        {
            // Built the same way as the machine settings file path, so it names the file that
            // SyncMachineSettingsTemplate writes.
            var machineSettingsApplicationName = GetMachineSettingsApplicationName();
            var programDataBasePath = GetProgramDataBasePath();
            return Path.Combine(programDataBasePath, machineSettingsApplicationName, "appsettings.machine.json.template");
        }
    }
}
