using System;
using System.Collections.Generic;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace MeldaTro.PluginLoader.Metadata;

/// <summary>
/// Efficient dictionary-based string normalizer.
/// </summary>
public class StringNormalizer : IStringNormalizer
{
    private readonly Dictionary<string, string> _normalized = new(StringComparer.OrdinalIgnoreCase);
    private static StringNormalizer? _default;

    /// <summary>
    /// Gets the default normalizer with built-in ONVIF mappings.
    /// </summary>
    public static StringNormalizer Default
    {
        // The lazy initialization has no lock, so concurrent first calls can each build and load a
        // separate instance; only the first fully loaded one is published.
        get
        {
            if (_default != null)
                return _default;
            
            var instance = new StringNormalizer();
            // Throws FileNotFoundException if the mapping file is not next to the executing
            // assembly.
            instance.ImportYamlFile(Path.Join(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),"MetadataTemplates/StringNormalization.yml"));
            return System.Threading.Interlocked.CompareExchange(ref _default, instance, null) ?? instance;
           
        }
    }

    public void ImportYamlFile(string file)
    {
        if (!File.Exists(file))
            throw new FileNotFoundException("normalization source file not found", file);

        var mapping = new DeserializerBuilder()
            .Build()    
            .Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
        
        Import(mapping);
    }

    public void Import(IEnumerable<KeyValuePair<string, string>> mappings)
    {
        // Null keys are skipped and a null target maps a key to itself; later entries overwrite
        // earlier ones, compared case-insensitively.
        foreach (var (raw, normalized) in mappings)
            if (raw != null)
                _normalized[raw] = string.Intern(normalized ?? raw);
    }

    /// <summary>
    /// Normalizes a string using the loaded mappings.
    /// </summary>
    /// <param name="raw">The string to normalize</param>
    /// <returns>The normalized string or the original if not found</returns>
    public string Normalize(string raw) => _normalized.GetValueOrDefault(raw, raw);
}
