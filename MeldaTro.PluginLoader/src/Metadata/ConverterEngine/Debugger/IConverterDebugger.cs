namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Debugger;

/// <summary>
/// Receives interrupt callbacks from the converter pipeline at key execution points.
/// </summary>
public interface IConverterDebugger
{
    /// <summary>
    /// Called at each interrupt point during conversion.
    /// </summary>
    /// <param name="interrupt">Which pipeline event triggered this call.</param>
    /// <param name="ctx">The current conversion context at the time of the interrupt.</param>
    /// <param name="nodeInfo">Static metadata about the node firing the interrupt.</param>
    void Interrupt(DebugInterruptType interrupt, ref ConvertContext ctx, ConverterNodeInfo nodeInfo);
}
