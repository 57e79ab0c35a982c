/*
 * Keeps a per-machine JSON override file and a copy of the installation's appsettings.json (the
 * template) in locations that MachineSettingsPaths computes from the application name.
 * SyncTemplate copies the original over the template when the template is missing or its SHA-256
 * hash differs, and EnsureInitialized creates the directory and a placeholder override file before
 * syncing. The read methods load the base and machine files separately through fresh
 * ConfigurationBuilder instances and flatten them into colon-separated keys, so GetChangedValues
 * can compare them key by key. SaveMachineSettings goes the other way, rebuilding nested JSON from
 * flat keys and replacing the override file.
 */
using System.Security.Cryptography;
using System.Text;
using Alvezo.Modules.Feature.MachineSettings.Interfaces;
using Alvezo.Modules.Feature.MachineSettings.Options;
using Alvezo.Modules.Feature.MachineSettings.Paths;
using Microsoft.Extensions.Configuration;

namespace Alvezo.Modules.Feature.MachineSettings.Services
{
    /// <summary>
    /// Service for managing machine-specific configuration settings and templates.
    /// This service handles the synchronization between original appsettings.json (factory settings)
    /// and machine-specific overrides.
    /// </summary>
    public class MachineSettingsService : IMachineSettingsService
    {
        /// <summary>
        /// Set once in the constructor, and every file path and existence check in this class goes
        /// through it.
        /// </summary>
        private readonly MachineSettingsPaths _paths;
        /// <summary>
        /// Optional, and when it is null GetConfigurationDebugView lists only the file locations.
        /// </summary>
        private readonly IConfiguration? _configuration;
        private readonly MachineSettingsOptions _options;

        public MachineSettingsService() : this(new MachineSettingsOptions())
        {
        }

        public MachineSettingsService(
            MachineSettingsOptions options,
            IConfiguration? configuration = null)
        {
            // A null options argument falls back to defaults, so _options is never null after
            // construction.
            _options = options ?? new MachineSettingsOptions();
            _configuration = configuration;
            // A blank or whitespace application name selects the parameterless
            // MachineSettingsPaths constructor instead of passing the blank name on.
            _paths = string.IsNullOrWhiteSpace(_options.ApplicationName)
                ? new MachineSettingsPaths()
                : new MachineSettingsPaths(_options.ApplicationName);
        }

        public MachineSettingsService(
            string applicationName,
            IConfiguration? configuration = null)
        {
            _options = new MachineSettingsOptions { ApplicationName = applicationName };
            _configuration = configuration;
            // Unlike the options overload, this passes the name to MachineSettingsPaths without a
            // blank-name check.
            _paths = new MachineSettingsPaths(applicationName);
        }

        /// <inheritdoc />
        public IMachineSettingsPaths Paths => new MachineSettingsPathsWrapper(_paths);

        /// <summary>
        /// Wrapper to convert internal MachineSettingsPaths to public interface
        /// </summary>
        private class MachineSettingsPathsWrapper : IMachineSettingsPaths
        {
            /// <summary>
            /// Each property reads through to this instance on every access, and the Paths property
            /// builds a new wrapper each time it is read.
            /// </summary>
            private readonly MachineSettingsPaths _paths;

            public MachineSettingsPathsWrapper(MachineSettingsPaths paths)
            {
                _paths = paths;
            }

            public string ApplicationName => _paths.ApplicationName;
            public string ProgramDataApplicationPath => _paths.ProgramDataApplicationPath;
            public string MachineSettingsFilePath => _paths.MachineSettingsFilePath;
            public string TemplateFilePath => _paths.TemplateFilePath;
            public string InstallationBasePath => _paths.InstallationBasePath;
            public string OriginalAppSettingsPath => _paths.OriginalAppSettingsPath;
            public bool MachineSettingsExists => _paths.MachineSettingsExists;
            public bool TemplateExists => _paths.TemplateExists;
            public bool OriginalAppSettingsExists => _paths.OriginalAppSettingsExists;
        }

        /// <inheritdoc />
        /// <summary>
        /// Ensures the machine settings infrastructure is properly initialized
        /// </summary>
        public void EnsureInitialized()
        {
            // Runs before the file write below so the target directory is in place.
            _paths.EnsureDirectoryExists();
            
            // An existing override file is left untouched, and only a missing one gets the
            // placeholder content.
            if (!_paths.MachineSettingsExists)
            {
                // The // lines are not standard JSON, but the configuration JSON provider that the
                // read methods use skips comments.
                var defaultContent = "{\n  // Machine-specific configuration overrides\n  // Only add values that differ from the defaults in appsettings.json\n}\n";
                
                File.WriteAllText(_paths.MachineSettingsFilePath, defaultContent, Encoding.UTF8);
            }
            
            // Runs even when the override file already existed, so calling this again refreshes a
            // stale template.
            SyncTemplate();
        }

        /// <inheritdoc />
        /// <summary>
        /// Synchronizes the template file (original appsettings.json) for backup purposes
        /// </summary>
        public bool SyncTemplate()
        {
            // False means no copy was made, whether because the source is missing or because the
            // template already matched.
            if (!_paths.OriginalAppSettingsExists)
            {
                return false;
            }

            // NeedsTemplateSync repeats the existence check on the original before hashing.
            var needsSync = NeedsTemplateSync();
            if (needsSync)
            {
                // Copy original appsettings.json to template location for backup
                File.Copy(_paths.OriginalAppSettingsPath, _paths.TemplateFilePath, overwrite: true);
                
                // Update last write time to match original
                var originalLastWrite = File.GetLastWriteTimeUtc(_paths.OriginalAppSettingsPath);
                // Copies the source timestamp onto the template. Whether a copy happens depends
                // only on existence and hashes, not on this time.
                File.SetLastWriteTimeUtc(_paths.TemplateFilePath, originalLastWrite);
                
                // True tells the caller that the template file was rewritten.
                return true;
            }

            return false;
        }

        private bool NeedsTemplateSync()
        {
            // A missing template always needs a copy, so hashing is skipped.
            if (!_paths.TemplateExists)
                return true;

            if (!_paths.OriginalAppSettingsExists)
                return false;

            // Compare content hashes
            var originalHash = ComputeFileHash(_paths.OriginalAppSettingsPath);
            var templateHash = ComputeFileHash(_paths.TemplateFilePath);
            
            // Both hashes come from the same Convert.ToHexString formatting, so any byte
            // difference, including whitespace or line endings, triggers a copy.
            return originalHash != templateHash;
        }

        private static string ComputeFileHash(string filePath)
        {
            // The file is hashed from a stream rather than read fully into memory, and both
            // objects are disposed when the method returns.
            using var sha256 = SHA256.Create();
            using var stream = File.OpenRead(filePath);
            var hash = sha256.ComputeHash(stream);
            return Convert.ToHexString(hash);
        }

        /// <summary>
        /// Gets a formatted string showing the effective configuration with source information
        /// </summary>
        public string GetConfigurationDebugView()
        {
            // If we have actual configuration, use its debug view
            if (_configuration is IConfigurationRoot configRoot)
            {
                // GetDebugView shows each key together with the provider that supplied its
                // effective value, which the fallback below cannot do.
                return configRoot.GetDebugView();
            }
            
            // Otherwise, provide a basic configuration view
            var sb = new StringBuilder();
            
            sb.AppendLine("Configuration Sources:");
            sb.AppendLine($"  Base (Factory Default): {_paths.OriginalAppSettingsPath}");
            sb.AppendLine($"  Machine Override: {_paths.MachineSettingsFilePath}");
            sb.AppendLine($"  Template: {_paths.TemplateFilePath}");
            sb.AppendLine();
            
            // An IConfiguration that is not a root reaches this point, and only its entries with
            // non-null values are listed.
            if (_configuration != null)
            {
                sb.AppendLine("Current Configuration Values:");
                foreach (var kvp in _configuration.AsEnumerable())
                {
                    if (kvp.Value != null)
                    {
                        sb.AppendLine($"  {kvp.Key} = {kvp.Value}");
                    }
                }
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Gets only the values that differ from the base configuration (changed values)
        /// </summary>
        public IDictionary<string, string?> GetChangedValues()
        {
            // Missing files produce an empty dictionary, never null.
            var result = new Dictionary<string, string?>();
            
            // With optional: false, a base file that vanishes or holds invalid JSON makes Build
            // throw instead of returning an empty result.
            if (!_paths.OriginalAppSettingsExists)
                return result;

            // Load base configuration
            var baseConfig = new ConfigurationBuilder()
                .AddJsonFile(_paths.OriginalAppSettingsPath, optional: false, reloadOnChange: false)
                .Build();

            // If no machine settings, return empty
            if (!_paths.MachineSettingsExists)
                return result;

            // Load machine configuration
            var machineConfig = new ConfigurationBuilder()
                .AddJsonFile(_paths.MachineSettingsFilePath, optional: false, reloadOnChange: false)
                .Build();

            // Compare and extract differences
            var baseValues = FlattenConfiguration(baseConfig);
            // Both dictionaries ignore key case, so "Logging:LogLevel" in one file matches
            // "logging:loglevel" in the other.
            var machineValues = FlattenConfiguration(machineConfig);

            foreach (var kvp in machineValues)
            {
                // Example: base {"A":{"B":"1"}} flattens to A:B=1, and machine
                // {"A":{"B":"1","C":"2"}} to A:B=1 and A:C=2. Only A:C=2 is returned, since A:B
                // equals the base. Values compare case-sensitively, and keys found only in the
                // base never appear.
                if (!baseValues.TryGetValue(kvp.Key, out var baseValue) || baseValue != kvp.Value)
                {
                    result[kvp.Key] = kvp.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all base configuration values from original appsettings.json
        /// </summary>
        public IDictionary<string, string?> GetBaseValues()
        {
            if (!_paths.OriginalAppSettingsExists)
                return new Dictionary<string, string?>();

            var baseConfig = new ConfigurationBuilder()
                .AddJsonFile(_paths.OriginalAppSettingsPath, optional: false, reloadOnChange: false)
                .Build();

            return FlattenConfiguration(baseConfig);
        }

        /// <summary>
        /// Gets all values from machine-specific configuration
        /// </summary>
        public IDictionary<string, string?> GetMachineValues()
        {
            if (!_paths.MachineSettingsExists)
                return new Dictionary<string, string?>();

            var machineConfig = new ConfigurationBuilder()
                .AddJsonFile(_paths.MachineSettingsFilePath, optional: false, reloadOnChange: false)
                .Build();

            return FlattenConfiguration(machineConfig);
        }

        private static Dictionary<string, string?> FlattenConfiguration(IConfiguration config)
        {
            // Keys ignore case, so a later key that differs only in case overwrites the earlier
            // entry.
            var result = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);
            
            foreach (var kvp in config.AsEnumerable())
            {
                // AsEnumerable yields section nodes such as "A" with null values next to leaves
                // such as "A:B". Skipping nulls keeps only the leaves.
                if (kvp.Value != null)
                {
                    result[kvp.Key] = kvp.Value;
                }
            }

            return result;
        }

        /// <inheritdoc />
        /// <summary>
        /// Saves machine settings to the machine-specific configuration file
        /// </summary>
        public void SaveMachineSettings(IDictionary<string, string?> values)
        {
            _paths.EnsureDirectoryExists();

            // The file is rebuilt only from values, so keys not passed in are dropped, and the
            // placeholder comments are lost once this runs.
            var jsonObject = new System.Text.Json.Nodes.JsonObject();

            foreach (var kvp in values)
            {
                // Passing a null value leaves that key out of the written file.
                if (kvp.Value is null)
                    continue;

                SetNestedValue(jsonObject, kvp.Key, kvp.Value);
            }

            var options = new System.Text.Json.JsonSerializerOptions
            {
                WriteIndented = true
            };

            // Every value is written as a JSON string, so a number 5 is stored as "5".
            // Configuration reads both forms as the same string.
            var json = jsonObject.ToJsonString(options);
            File.WriteAllText(_paths.MachineSettingsFilePath, json, Encoding.UTF8);
        }

        private static void SetNestedValue(System.Text.Json.Nodes.JsonObject root, string key, string value)
        {
            var parts = key.Split(':');
            var current = root;

            for (var i = 0; i < parts.Length - 1; i++)
            {
                var part = parts[i];
                if (!current.ContainsKey(part))
                {
                    current[part] = new System.Text.Json.Nodes.JsonObject();
                }

                if (current[part] is not System.Text.Json.Nodes.JsonObject nextObj)
                {
                    current[part] = new System.Text.Json.Nodes.JsonObject();
                    nextObj = (System.Text.Json.Nodes.JsonObject)current[part]!;
                }

                current = nextObj;
            }

            // parts[^1] is the last segment, so a key without a colon is set directly on the root
            // object.
            current[parts[^1]] = System.Text.Json.Nodes.JsonValue.Create(value);
        }
    }
}
