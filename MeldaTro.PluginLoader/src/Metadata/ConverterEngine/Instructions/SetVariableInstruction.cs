using MeldaTro.PluginLoader.Metadata.ValueBindings;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Instructions;

/// <summary>
/// An instruction that assigns raw values to one or more variable targets.
///
/// Each <see cref="VariableTarget"/> is set to its string value.
/// </summary>
public class SetVariableInstruction : IInstruction
{
    private readonly IReadOnlyList<(VariableTarget target, string rawValue)>  _assignments;

    public SetVariableInstruction(IReadOnlyList<(VariableTarget, string)> assignments)
    {
        this._assignments = assignments;
    }

    public void Invoke(ref ConvertContext context)
    {
        // Assignments run in list order; a later entry for the same variable overwrites an earlier
        // one.
        foreach ((VariableTarget targetVariable, string rawValue) in _assignments)
        {
            // The raw string is stored without conversion.
            targetVariable.Set(ref context, rawValue);
        }
    }
}
