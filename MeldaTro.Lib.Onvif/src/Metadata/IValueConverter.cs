namespace MeldaTro.Lib.Onvif.Metadata;

/// <summary>
/// A value converter provides converting a string to another object informing about declared type and conversion result.
/// </summary>
public interface IValueConverter
{
    /// <summary>
    /// Converts a string to an object.
    /// </summary>
    /// <param name="ctx">The convert context.</param>
    /// <param name="rawValue">The raw string value.</param>
    object Convert(ref ConvertContext ctx, string rawValue);
}
