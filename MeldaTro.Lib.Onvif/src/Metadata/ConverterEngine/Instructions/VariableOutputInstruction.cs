/*
 * Reads a variable, converts its text form and writes the result to an output target.
 */
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Instructions;

public class VariableOutputInstruction(ITarget target, IValueConverter converter, IVariableTarget variable) : IInstruction
{
    public void Invoke(ref ConvertContext context)
    {
        // A null variable becomes an empty string, so the converter never gets null.
        target.Set(ref context, converter.Convert(ref context, variable.Get(ref context)?.ToString() ?? string.Empty));
    }
}
