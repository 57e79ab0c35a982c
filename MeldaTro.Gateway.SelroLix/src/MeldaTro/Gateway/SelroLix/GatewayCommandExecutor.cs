/*
 * Acts as the managed side of a native callback. It parses a protobuf GatewayCommand from raw
 * memory, passes it to the injected handler, and writes the serialized GatewayCommandResult into a
 * buffer the caller allocates through requestBuffer. Any exception along the way, including parse
 * errors and handler failures, is logged and reported as false instead of being thrown.
 */
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Protobuf.Internal;
using System;

namespace MeldaTro.Gateway.SelroLix;

class GatewayCommandExecutor(IGatewayCommandHandler gatewayCommandHandler, ILogger<GatewayCommandExecutor> logger)
{
    readonly IGatewayCommandHandler _gatewayCommandHandler = gatewayCommandHandler;
    readonly ILogger _logger = logger;

    public unsafe bool HandleGatewayCommand(
        void* context,
        void* commandWireData, int commandWireSize,
        RequestProtoBytesBuffer requestBuffer)
    {
        try
        {
            var inputData = new Span<byte>(commandWireData, commandWireSize);
            GatewayCommand command = GatewayCommand.Parser.ParseFrom(inputData);
            GatewayCommandResult result = _gatewayCommandHandler.Handle(command);

            // The size is computed first so requestBuffer can be asked for exactly that many
            // bytes, with context passed through untouched. The returned pointer must stay valid
            // for resultSize bytes while WriteTo fills it.
            int resultSize = result.CalculateSize();
            void* outputData = requestBuffer(context, resultSize);

            var outputSpan = new Span<byte>(outputData, resultSize);
            result.WriteTo(outputSpan);

            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "exception while handling gateway command");
            return false;
        }
    }
}
