namespace Alvezo.Modules.Feature.MachineSettings.Configuration;

/// <summary>
/// Represents information about a configuration value including its source.
/// </summary>
public class ConfigurationValueInfo
{
    /// <summary>
    /// Gets or sets the configuration key.
    /// </summary>
    public string Key { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the base configuration value from appsettings.json.
    /// </summary>
    public string? BaseValue { get; set; }

    /// <summary>
    /// Gets or sets the machine configuration value from appsettings.machine.json.
    /// </summary>
    public string? MachineValue { get; set; }

    /// <summary>
    /// Gets the effective value (machine if present, otherwise base).
    /// </summary>
    public string? EffectiveValue => MachineValue ?? BaseValue;

    /// <summary>
    /// Gets a value indicating whether this key has been overridden in the machine configuration.
    /// </summary>
    public bool IsOverridden => MachineValue != null;

    /// <summary>
    /// Gets a value indicating whether the machine value differs from the base value.
    /// </summary>
    public bool IsChanged => MachineValue != null && MachineValue != BaseValue;

    /// <summary>
    /// Gets a value indicating whether the machine value exists but base value is null (new key in machine).
    /// </summary>
    public bool IsNew => MachineValue != null && BaseValue == null;

    /// <summary>
    /// Gets the source of this configuration value.
    /// </summary>
    public ConfigurationSource Source
    {
        get
        {
            // IsNew is checked first because a new key also satisfies IsChanged.
            if (IsNew) return ConfigurationSource.MachineNew;
            if (IsChanged) return ConfigurationSource.MachineOverride;
            if (IsOverridden) return ConfigurationSource.MachineUnchanged;
            return ConfigurationSource.Base;
        }
    }
}

/// <summary>
/// Provides functionality to compare base configuration with machine configuration
/// and generate effective configuration with source information.
/// </summary>
public class ConfigurationComparer
{
    private readonly IDictionary<string, string?> _baseValues;
    private readonly IDictionary<string, string?> _machineValues;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationComparer"/> class.
    /// </summary>
    /// <param name="baseValues">The base configuration values.</param>
    /// <param name="machineValues">The machine configuration values.</param>
    public ConfigurationComparer(
        IDictionary<string, string?> baseValues,
        IDictionary<string, string?> machineValues)
    {
        // Null dictionaries are treated as empty, so either source may be missing.
        _baseValues = baseValues ?? new Dictionary<string, string?>();
        _machineValues = machineValues ?? new Dictionary<string, string?>();
    }

    /// <summary>
    /// Gets all configuration values with source information.
    /// </summary>
    public IEnumerable<ConfigurationValueInfo> GetAllValues()
    {
        // Get all keys from both sources
        var allKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        foreach (var key in _baseValues.Keys)
            allKeys.Add(key);
        
        foreach (var key in _machineValues.Keys)
            allKeys.Add(key);

        // Keys are sorted with the default string comparison, and values are looked up in each
        // source dictionary ignoring case.
        foreach (var key in allKeys.OrderBy(k => k))
        {
            yield return new ConfigurationValueInfo
            {
                Key = key,
                BaseValue = LookupIgnoreCase(_baseValues, key),
                MachineValue = LookupIgnoreCase(_machineValues, key)
            };
        }
    }

    private static string? LookupIgnoreCase(IDictionary<string, string?> values, string key)
    {
        if (values.TryGetValue(key, out var value))
            return value;
        foreach (var pair in values)
        {
            if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
                return pair.Value;
        }
        return null;
    }

    /// <summary>
    /// Gets only values that have been overridden or are new in machine configuration.
    /// </summary>
    public IEnumerable<ConfigurationValueInfo> GetChangedValues()
    {
        // This re-runs the full merge each time it is enumerated, as do the counts below, which
        // each enumerate once.
        return GetAllValues().Where(v => v.IsChanged || v.IsNew);
    }

    /// <summary>
    /// Gets only values that exist only in base configuration (not overridden).
    /// </summary>
    public IEnumerable<ConfigurationValueInfo> GetBaseOnlyValues()
    {
        // Keys whose machine value equals the default are not base-only because they report
        // MachineUnchanged.
        return GetAllValues().Where(v => v.Source == ConfigurationSource.Base);
    }

    /// <summary>
    /// Gets the count of changed or new values.
    /// </summary>
    public int ChangedCount => GetChangedValues().Count();

    /// <summary>
    /// Gets the count of base-only values.
    /// </summary>
    public int BaseOnlyCount => GetBaseOnlyValues().Count();

    /// <summary>
    /// Gets the total count of all keys.
    /// </summary>
    public int TotalCount => GetAllValues().Count();
}
