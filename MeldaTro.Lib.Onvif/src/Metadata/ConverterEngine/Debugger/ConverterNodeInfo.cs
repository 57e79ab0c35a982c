/*
 * Describes one converter node for a debugger: its runtime type and named string properties.
 */
using System;
using System.Collections.Generic;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Debugger;

public record ConverterNodeInfo(
    Type Type,
    IDictionary<string, string> Properties);
