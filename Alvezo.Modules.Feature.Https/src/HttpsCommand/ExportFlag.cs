/*
 * Combinable bit flags; ExportRoot | ExportSsl has the value 3.
 */
using System;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

[Flags]
public enum ExportFlag
{
    None = 0,
    ExportRoot = 1,
    ExportSsl = 2
}
