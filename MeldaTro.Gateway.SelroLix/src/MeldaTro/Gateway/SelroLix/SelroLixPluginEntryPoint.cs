/*
 * Delegate signatures for the native plugin boundary: entry point, command handler and its
 * response-buffer allocation callback.
 */
namespace MeldaTro.Gateway.SelroLix;

public unsafe delegate void* RequestProtoBytesBuffer(void* context, int size);

public unsafe delegate bool CommandCallHandler(void* context,
    void* commandWireData, int commandWireSize, RequestProtoBytesBuffer requestBuffer);

/// <summary>
/// Callers pass a pointer to a ControllerWrapper and that struct's size.
/// </summary>
public delegate int EntryPoint(nint buffer /*ptr to ControllerWrapper*/, int len /*sizeof*/);
