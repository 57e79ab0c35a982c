/*
 * A sequential-layout struct that pairs native pointers with lengths, so the client id, peer, name
 * and plugin types can pass through interop.
 */
using System.Runtime.InteropServices;

namespace MeldaTro.Api.Structures;

[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct ClientInfo
{
    public IntPtr ClientIdPtr;
    public int ClientIdLen;
    public IntPtr ClientPeerPtr;
    public int ClientPeerLen;
    public IntPtr NamePtr;
    public int NameLen;
    public IntPtr PluginTypesPtr;
    public int PluginTypesLen;
}
