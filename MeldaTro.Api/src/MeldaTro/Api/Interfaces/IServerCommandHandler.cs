/*
 * Declares an async handler that runs one command wrapper and returns its result, cancellable by
 * token.
 */
using Grpc.Core;
using Microsoft.Extensions.Logging;
using PluginLoader;

namespace MeldaTro.Api.Interfaces;

public interface IServerCommandHandler
{
    Task<PluginCommandReturnValue> ExecuteServerCommandAsync(PluginCommandWrapper command, 
        CancellationToken cancellationToken = default);
}
