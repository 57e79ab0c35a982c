namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Debugger;

/// <summary>
/// Identifies the point in the converter pipeline at which the debugger interrupt fires.
/// </summary>
public enum DebugInterruptType
{
    /// <summary>
    /// Default value; no interrupt point uses it.
    /// </summary>
    Unknown,

    /// <summary>Fires before each node is tested for a match.</summary>
    BeginApply,

    /// <summary>Fires after each node is tested for a match (whether matched or not).</summary>
    EndApply,

    /// <summary>Fires immediately before XmlReader.Read() advances to the next XML token.</summary>
    BeforeReadNext,
}
