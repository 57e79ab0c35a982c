namespace MeldaTro.Lib.Onvif.Metadata;

/// <summary>
/// Implementations map raw strings onto one form so they compare consistently.
/// </summary>
public interface IStringNormalizer
{
    /// <summary>
    /// Normalizes a string value (e.g., trimming whitespace, case conversion).
    /// </summary>
    string Normalize(string raw);
}
