/*
 * Handles one gateway command synchronously and returns a GatewayCommandResult.
 */
using MeldaTro.Gateway.Protobuf.Internal;

namespace MeldaTro.Gateway.Api.SelroLix;

public interface IGatewayCommandHandler
{
    GatewayCommandResult Handle(GatewayCommand command);
}
