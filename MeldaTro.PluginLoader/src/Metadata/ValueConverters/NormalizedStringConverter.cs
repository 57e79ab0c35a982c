using MeldaTro.PluginLoader.Metadata;

namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

/// <summary>
/// A value converter that normalizes strings using the context's normalization strategy.
/// Useful for ObjectDirection, ObjectType, and other enum-like values that should be consistent.
/// </summary>
public class NormalizedStringConverter : IValueConverter
{
    public static readonly NormalizedStringConverter Instance = new();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        // Normalization is applied through ctx.StringNormalizer.
        return ctx.StringNormalizer.Normalize(rawValue);
    }
}
