namespace MeldaTro.Lib.Onvif.Metadata.ValueBindings;

/// <summary>
/// A value target is a writable variable in any scope.
/// </summary>
public interface IVariableTarget
{
    /// <summary>
    /// Sets the variable value.
    /// </summary>
    /// <param name="ctx">The convert context.</param>
    /// <param name="rawValue">The raw value.</param>
    void Set(ref ConvertContext ctx, object rawValue);
    
    /// <summary>
    /// Reads the variable value.
    /// </summary>
    /// <param name="ctx">The convert context.</param>
    object? Get(ref ConvertContext ctx);
}
