/*
 * Runs one SelroLix command synchronously and returns its result object.
 */
using MeldaTro.Gateway.Protobuf.Internal;

namespace MeldaTro.Gateway.Api.SelroLix;

public interface IGCoreCommandExecutor
{
    SelroLixCommandResult ExecuteSelroLixCommand(SelroLixCommand command);
}
