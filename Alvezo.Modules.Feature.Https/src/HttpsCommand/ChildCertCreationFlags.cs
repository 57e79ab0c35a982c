/*
 * Bit flags where Default equals None (0) and AutoInstallChildLocally is bit 1.
 */
using System;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

[Flags]
public enum ChildCertCreationFlags
{
    None = 0,
    AutoInstallChildLocally = 1,
    Default = None
}
