/*
 * Byte-packed sequential structs whose layout must match native memory exactly, holding raw
 * pointers and a length.
 */
using System.Runtime.InteropServices;

namespace GrpcSelroLixMapper.Helper;

/// <summary>
/// Pack = 1 removes padding, so reordering or retyping fields shifts the offsets native code reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ControllerWrapper
{
    public nint controllerIntf;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PluginReturnValueHolder
{
    public nint PluginCommandPtr;
    public nint PluginReturnValuePtr;
    public int PluginReturnValueLen;
}
