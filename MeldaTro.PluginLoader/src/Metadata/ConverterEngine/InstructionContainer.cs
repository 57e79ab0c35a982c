/*
 * Holds instructions that run in insertion order against a context when conversion enters an
 * element; the list is created on the first add, so an empty container does nothing.
 */
namespace MeldaTro.PluginLoader.Metadata.ConverterEngine
{
    public class InstructionContainer : IInstructionContainer
    {
        private List<IInstruction>? _enterInstructions;

        public void AddEnterInstruction(IInstruction instruction)
        {
            _enterInstructions ??= new List<IInstruction>();
            _enterInstructions.Add(instruction);
        }

        public void InvokeEnterInstructions(ref ConvertContext ctx)
        {
            if (_enterInstructions is null)
                return;

            foreach (IInstruction instruction in _enterInstructions)
                instruction.Invoke(ref ctx);
        }
    }
}
