/*
 * Maps raw strings to canonical spellings taken from YAML key/value files, ignoring case. Strings
 * with no mapping pass through unchanged. Default is loaded from
 * MetadataTemplates/StringNormalization.yml beside the executing assembly the first time it is
 * read.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using YamlDotNet.Serialization;

namespace MeldaTro.Lib.Onvif.Metadata;

public class StringNormalizer : IStringNormalizer
{
    /// <summary>
    /// Keys ignore case, so "person" and "PERSON" share one entry, and a later import of the same
    /// key replaces the earlier mapping.
    /// </summary>
    private readonly Dictionary<string, string> _normalized = new(StringComparer.OrdinalIgnoreCase);
    private static StringNormalizer? _default;

    public static StringNormalizer Default
    {
        get
        {
            // This lazy start has no lock, so two threads calling it at once can each build and
            // load their own instance; only the first fully loaded one is published.
            if (_default is not null) return _default;
            var instance = new StringNormalizer();
            var assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            instance.ImportYamlFile(Path.Join(assemblyDir, "MetadataTemplates/StringNormalization.yml"));
            // Publishes instance only if no default exists yet; otherwise the instance already
            // stored is returned and this one is discarded.
            return Interlocked.CompareExchange(ref _default, instance, null) ?? instance;
        }
    }

    public void ImportYamlFile(string file)
    {
        if (!File.Exists(file)) throw new FileNotFoundException("normalization source file not found", file);
        var deserializer = new DeserializerBuilder().Build();
        var map = deserializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
        Import(map);
    }
    
    public void Import(IEnumerable<KeyValuePair<string, string>> mappings)
    {
        foreach (var (raw, norm) in mappings)
        {
            if (raw is null) continue;
            // A null target maps the key to itself, and interning lets equal normalized strings
            // share one instance.
            _normalized[raw] = string.Intern(norm ?? raw);
        }
    }

    /// <summary>
    /// If "person" maps to "Person", Normalize("PERSON") gives "Person", while an unmapped "car"
    /// comes back as "car".
    /// </summary>
    public string Normalize(string raw) => _normalized.GetValueOrDefault(raw, raw);
}
