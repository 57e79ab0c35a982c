using System;
using System.Collections.Generic;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Debugger;

/// <summary>
/// Static descriptor for a single converter node, passed to <see cref="IConverterDebugger.Interrupt"/>.
/// </summary>
/// <param name="Type">The CLR type of the node.</param>
/// <param name="Properties">Key-value pairs describing the node.</param>
public record ConverterNodeInfo(Type Type, IDictionary<string, string> Properties);
