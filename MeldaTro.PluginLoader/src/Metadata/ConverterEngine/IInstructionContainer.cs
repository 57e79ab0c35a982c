/*
 * Lets callers add instructions to a container's list of enter instructions.
 */
namespace MeldaTro.PluginLoader.Metadata.ConverterEngine;

public interface IInstructionContainer
{
    void AddEnterInstruction(IInstruction instruction);
}
