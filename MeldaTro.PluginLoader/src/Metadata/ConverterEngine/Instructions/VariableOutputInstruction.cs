using MeldaTro.PluginLoader.Metadata.ValueBindings;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Instructions;

/// <summary>
/// Reads the context variable, converts its string form with the configured converter
/// and writes the result to the target.
/// </summary>
public class VariableOutputInstruction : IInstruction
{
    private readonly ITarget _target;
    private readonly IValueConverter _converter;
    private readonly IVariableTarget _sourceVariable;

    public VariableOutputInstruction(ITarget target, IValueConverter converter, IVariableTarget variable)
    {
        this._target = target;
        this._converter = converter;
        this._sourceVariable = variable;
    }

    public void Invoke(ref ConvertContext context)
    {
        // An unset variable is converted as an empty string rather than skipped.
        string rawValue = _sourceVariable.Get(ref context)?.ToString() ?? string.Empty;
        object? converted = _converter.Convert(ref context, rawValue);
        _target.Set(ref context, converted);
    }
}
