namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

/// <summary>
/// An instruction is a command to alter the input file or the actual conversion.
/// </summary>
public interface IInstruction
{
    /// <summary>
    /// Invokes the instruction.
    /// </summary>
    /// <param name="context">The convert context.</param>
    void Invoke(ref ConvertContext context);
}
