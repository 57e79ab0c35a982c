namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

/// <summary>
/// Contains instructions.
/// </summary>
public interface IInstructionContainer
{
    /// <summary>
    /// Adds an enter instruction to be executed if the associated nodes are matched.
    /// </summary>
    /// <param name="instruction">The instruction.</param>
    void AddEnterInstruction(IInstruction instruction);
}
