/*
 * Options for the debug-view logger, with RootKey naming their settings path. Default starts at
 * int.MaxValue, which is above every defined LogLevel.
 */
namespace Alvezo.Modules.Logger.DebugView;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

public class DebugViewOutputLoggerOptions : IOutputOptions
{
    public static readonly string RootKey = "Logging:DebugViewOutput:LogLevel";

    /// <summary>
    /// JsonIgnore keeps this read-only alias out of serialized JSON.
    /// </summary>
    [JsonIgnore] public LogLevel DefaultLogLevel => Default;

    public LogLevel Default { get; set; } = (LogLevel)int.MaxValue;
}
