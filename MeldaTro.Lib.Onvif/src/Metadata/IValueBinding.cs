namespace MeldaTro.Lib.Onvif.Metadata;

/// <summary>
/// A value binding provides conversion-logic and target for a string value, e.g. an XML attribute or element value.
/// </summary>
public interface IValueBinding
{
    /// <summary>
    /// Applies the raw value using converter and injects the result into the target.
    /// </summary>
    /// <param name="context">The convert context.</param>
    /// <param name="rawValue">The raw string value.</param>
    void Apply(ref ConvertContext context, string rawValue);
}
