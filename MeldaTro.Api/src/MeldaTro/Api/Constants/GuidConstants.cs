using System;

namespace MeldaTro.Api.Constants;

/// <summary>
/// Fixed GUIDs shared by client and server. Changing any value breaks compatibility.
/// </summary>
public static class GuidConstants
{
    // Special GUID requirement for plugins for specific plugin compatibility with selrolix 8.1
    public static Guid SelroLix81Required { get; } = new("97EEC517-DB0C-48BE-AE6C-00D7B8F6A1B1");

    // First bytes (4 hex digits) encode the protocol version (FFFF = error on establishing a connection)
    public static Guid ErrorGrpcApiVersion { get; } = new("B8AA8934-FFFF-0000-0000-000000000000");

    // The first supported API version
    public static Guid FirstGrpcApiVersion { get; } = new("B8AA8934-0001-0000-0000-000000000000");
}
