using MeldaTro.PluginLoader.Metadata.ValueBindings;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Instructions;

/// <summary>
/// Converts the stored raw value with the configured converter and writes the result to the target.
/// Empty strings are a valid value — the instruction always executes.
/// </summary>
public class RawOutputInstruction : IInstruction
{
    private readonly ITarget _target;
    private readonly IValueConverter _converter;
    private readonly string _rawValue;

    public RawOutputInstruction(ITarget target, IValueConverter converter, string rawValue)
    {
        this._target = target;
        this._converter = converter;
        this._rawValue = rawValue;
    }

    public void Invoke(ref ConvertContext context)
    {
        // The converter receives the context, so the raw value may reference context variables.
        object? value = _converter.Convert(ref context, _rawValue);
        _target.Set(ref context, value);
    }
}
