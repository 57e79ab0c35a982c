/*
 * Receives interrupts with the context by ref, so it may replace it.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Debugger;

public interface IConverterDebugger
{
    void Interrupt(DebugInterruptType interrupt, ref ConvertContext ctx, ConverterNodeInfo nodeInfo);
}
