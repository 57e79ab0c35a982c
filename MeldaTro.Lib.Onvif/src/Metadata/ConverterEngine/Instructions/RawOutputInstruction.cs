/*
 * Converts its fixed raw string through the given converter and sets the result on the target, the
 * same steps OutputInstruction takes.
 */
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Instructions;

public class RawOutputInstruction(ITarget target, IValueConverter converter, string rawValue) : IInstruction
{
    public void Invoke(ref ConvertContext context)
    {
        target.Set(ref context, converter.Convert(ref context, rawValue));
    }
}
