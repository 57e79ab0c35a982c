/*
 * Lists the interrupt kinds passed to IConverterDebugger.Interrupt.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Debugger;

public enum DebugInterruptType
{
    Unknown, 
    BeginApply,
    EndApply,
    BeforeReadNext
}
