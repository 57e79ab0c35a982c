namespace MeldaTro.Lib.Onvif.Metadata.ValueBindings;

/// <summary>
/// A value target is a writable value in a <see cref="IGroupBuilder"/>.
/// </summary>
public interface ITarget
{
    /// <summary>
    /// Sets the value.
    /// </summary>
    /// <param name="context">The convert context.</param>
    /// <param name="value">The value.</param>
    void Set(ref ConvertContext context, object value);
}
