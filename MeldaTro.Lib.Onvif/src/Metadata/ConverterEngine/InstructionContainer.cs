/*
 * Holds enter instructions in the order they were added, creating the list on the first add;
 * InvokeEnterInstructions runs each one against the context and does nothing if none were added.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

public class InstructionContainer : IInstructionContainer
{
    private List<IInstruction>? _enterInstructions;

    public void AddEnterInstruction(IInstruction instruction)
    {
        _enterInstructions ??= [];
        _enterInstructions.Add(instruction);
    }

    public void InvokeEnterInstructions(ref ConvertContext ctx)
    {
        if (_enterInstructions is null)
        {
            return;
        }

        foreach (var instruction in _enterInstructions)
        {
            instruction.Invoke(ref ctx);
        }
    }
}
