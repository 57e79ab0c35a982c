/*
 * Instruction that runs a fixed raw string through a converter and sets the result on a target.
 */
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Instructions;

public class OutputInstruction(ITarget target, IValueConverter converter, string rawValue) : IInstruction
{
    public void Invoke(ref ConvertContext context)
    {
        target.Set(ref context, converter.Convert(ref context, rawValue));
    }
}
