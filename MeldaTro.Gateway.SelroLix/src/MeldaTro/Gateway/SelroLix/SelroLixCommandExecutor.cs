/*
 * Sends one protobuf command through the native SelroLix callback and parses the protobuf reply.
 * The command is serialized into pinned pooled memory. The native side receives a pointer to a
 * pinned context struct and calls back through a shared allocation delegate, which records an
 * unmanaged buffer holding the reply in that struct. After parsing, the unmanaged buffer, the
 * pooled memory and both pins are released. The command is also timed through an event source.
 */
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using MeldaTro.Diagnostics.EventSources;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Protobuf.Internal;
using System;
using System.Buffers;
using System.Runtime.InteropServices;

namespace MeldaTro.Gateway.SelroLix;

public class SelroLixCommandExecutor : IGCoreCommandExecutor
{
    public SelroLixCommandExecutor(CommandCallHandler selroLixHandler, ILogger<SelroLixCommandExecutor> logger)
    {
        _SelroLixHandleCommand = selroLixHandler;
        _logger = logger;
    }

    public unsafe SelroLixCommandResult ExecuteSelroLixCommand(SelroLixCommand command)
    {
        // Native code calls this through _reqResult and records the HGlobal buffer in the context
        // so the finally block can free it; for example, size 40 leaves IsAllocated true and
        // WireSize 40.
        void* AllocResultBuffer(void* context, int size)
        {
            var pCtx = (ResultWireAlloc*)context;
            pCtx->ResultWireHandle = Marshal.AllocHGlobal(size);
            pCtx->IsAllocated = true;
            pCtx->WireSize = size;
            return pCtx->ResultWireHandle.ToPointer();
        }

        var commandWireSize = command.CalculateSize();
        // Rent may return more than commandWireSize bytes, so the write and the native call use
        // only the first commandWireSize bytes.
        var wireDataMemOwner = MemoryPool<byte>.Shared.Rent(commandWireSize);
        var wireDataMemPin = wireDataMemOwner.Memory.Pin();

        try
        {
            ResultWireAlloc ctx = new();
            var contextHandle = GCHandle.Alloc(ctx, GCHandleType.Pinned);
            IntPtr context = contextHandle.AddrOfPinnedObject();

            SelroLixCommandResult? result = null;

            var startTimestamp = SelroLixApiInternalEventSource.Log.CommandStart(command.ArgsCase.ToString());

            ResultWireAlloc* resultWireHandle = null;
            try
            {
                command.WriteTo(wireDataMemOwner.Memory.Span[..commandWireSize]);

                // A false return from the callback throws rather than returning a failed result.
                if (!_SelroLixHandleCommand(context.ToPointer(), wireDataMemPin.Pointer, commandWireSize, _reqResult ??= new(AllocResultBuffer)))
                {
                    throw new Exception("SelroLixCommand failed");
                }

                resultWireHandle = (ResultWireAlloc*)context;
                // If the callback never allocated, the caller gets a Failed result with the
                // message "No result" instead of an exception.
                if (resultWireHandle->IsAllocated)
                {
                    var resultData = new Span<byte>(resultWireHandle->ResultWireHandle.ToPointer(), resultWireHandle->WireSize);
                    result = SelroLixCommandResult.Parser.ParseFrom(resultData);

                    if (result.Status != SelroLixCommandResult.Types.Status.Success)
                    {
                        _logger.LogWarning("Command(ArgsCase={ArgsCase}, Status={Status}, Message={Message}) failed", command.ArgsCase, result.Status, result.Message);
                    }

                    return result;
                }
                else
                {
                    return new SelroLixCommandResult() { Status = SelroLixCommandResult.Types.Status.Failed, Message = "No result" };
                }
            }
            finally
            {
                wireDataMemOwner.Dispose();

                if (resultWireHandle is not null && resultWireHandle->IsAllocated)
                {
                    resultWireHandle->IsAllocated = false;
                    if (resultWireHandle->ResultWireHandle != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(resultWireHandle->ResultWireHandle);
                    }
                }

                // The context stays pinned until its fields were read above.
                contextHandle.Free();

                // Success is reported only when a parsed result has Success status; exceptions and
                // the "No result" path count as failures.
                SelroLixApiInternalEventSource.Log.CommandEnd(command.ArgsCase.ToString(), result is not null && result.Status == SelroLixCommandResult.Types.Status.Success, startTimestamp);
            }
        }
        finally
        {
            wireDataMemPin.Dispose();
        }
    }

    readonly CommandCallHandler _SelroLixHandleCommand;
    readonly ILogger _logger;

    /// <summary>
    /// Managed and native code share this struct through the pinned context pointer.
    /// </summary>
    struct ResultWireAlloc
    {
        public IntPtr NotUsed;
        public IntPtr ResultWireHandle;
        public bool IsAllocated;
        public int WireSize;
    }

    /// <summary>
    /// Created once on first use and reused by every call and every executor instance.
    /// </summary>
    private static RequestProtoBytesBuffer? _reqResult;

}
