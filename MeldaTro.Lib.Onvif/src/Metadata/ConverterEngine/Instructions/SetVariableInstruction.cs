/*
 * Instruction that assigns fixed values to variables each time it is invoked.
 */
using System.Collections.Generic;
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Instructions;

public class SetVariableInstruction(
    IReadOnlyList<(VariableTarget Target, string Value)> assignments) : IInstruction
{
    public void Invoke(ref ConvertContext context)
    {
        // Assignments run in list order, and each value goes to the variable as its unconverted
        // string.
        foreach (var (target, value) in assignments)
        {
            target.Set(ref context, value);
        }
    }
}
