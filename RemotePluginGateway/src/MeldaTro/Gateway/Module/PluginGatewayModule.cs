using Alvezo.Shared.Modules.Interfaces;
using MeldaTro.Api.Interfaces;
using MeldaTro.Gateway.Service;
using MeldaTro.Grpc;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PluginLoader;

namespace MeldaTro.Gateway.Module;

/// <summary>
/// The gateway's side of the plugin loader protocol: serves the gRPC command service that loaders connect to.
/// </summary>
public class PluginGatewayModule
{
    public class PluginGatewayModuleInit : IMainBase
    {
        public static void InitializeModule(IModuleInitialization init)
        {
            init.RegisterServices(r =>
            {
                r.Services.AddGrpc(o =>
                {
                    o.MaxReceiveMessageSize = null;
                    o.MaxSendMessageSize = null;
                });
            });

            init.ConfigureServices(c =>
            {
                c.RequestPipeline.InsertEndpoint(endpoints => endpoints.MapGrpcService<CommandServiceDispatcher>());
            });
        }
    }

    /// <summary>
    /// Sends a command to the loader named by its client id, or to the loader that hosts its plugin instance,
    /// and waits for the answer at most the given time.
    /// </summary>
    public class CommandScheduler(IPluginLoaderClientManager clientManager, IPluginToClientMap pluginToClient) : ICommandScheduler
    {
        public async Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper command, TimeSpan grpcMessageTimeout)
        {
            Guid clientId = command.ClientId?.GetValue() ?? Guid.Empty;
            if (clientId == Guid.Empty && command.Instance is { } instance)
                pluginToClient.TryFindClientId(instance.GetValue(), out clientId);

            if (!clientManager.TryGetPluginLoaderClient(clientId, out var client))
            {
                return new PluginCommandReturnValue
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.PluginLoaderNotConnected,
                    MessageId = command.MessageId
                };
            }

            using var timeout = new CancellationTokenSource(grpcMessageTimeout);
            return await client.SendCommandAsync(command, timeout.Token);
        }
    }
}
