using System.Reflection;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.SelroLix;
using PluginLoader;
using RemotePluginGateway.API;

namespace BackEnd.Tests.Gateway;

public class GatewayCommandHandlerTests
{
    // Answers SendCommandRequireSequenceAsync with the given status; other members are not called.
    public class GatewayProxy : DispatchProxy
    {
        public PluginCommandReturnValue.Types.PluginCommandStatus Status;
        protected override object? Invoke(MethodInfo? m, object?[]? a) =>
            Task.FromResult(new PluginCommandReturnValue { Status = Status });
    }

    [Theory]
    [InlineData(PluginCommandReturnValue.Types.PluginCommandStatus.Successful, GatewayCommandResult.Types.Status.Success)]
    [InlineData(PluginCommandReturnValue.Types.PluginCommandStatus.InternalServerError, GatewayCommandResult.Types.Status.Failure)]
    public void UpdatePluginSettings_AnswersWithItsOwnResult(PluginCommandReturnValue.Types.PluginCommandStatus status, GatewayCommandResult.Types.Status expected)
    {
        var gateway = DispatchProxy.Create<IPluginGateway, GatewayProxy>();
        ((GatewayProxy)(object)gateway).Status = status;
        var handler = new GatewayCommandHandler(gateway, null!, null!, null!, null!, null!, null!, null!);

        var result = handler.Handle(new GatewayCommand
        {
            UpdatePluginSettings = new UpdatePluginSettingsCommand { PluginId = new MeldaTro.Gateway.Protobuf.Guid { Value = System.Guid.NewGuid().ToString() }, NewSettings = "{}" }
        });

        Assert.Equal(expected, result.Status);
        Assert.Equal(GatewayCommandResult.ArgsOneofCase.UpdatePluginSettings, result.ArgsCase);
    }

    public class NullProxy : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? m, object?[]? a) => null;
    }

    [Fact]
    public async Task Dispatch_ToUnmappedPlugin_EndsWithTheCallersToken()
    {
        var dispatcher = new MeldaTro.Gateway.PluginCommandDispatcher(
            DispatchProxy.Create<MeldaTro.Gateway.Service.IPluginToClientMap, NullProxy>(),
            DispatchProxy.Create<MeldaTro.Api.Interfaces.IPluginLoaderClientManager, NullProxy>());

        using var cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(100));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
            dispatcher.DispatchAsync(System.Guid.NewGuid(), new PluginCommandWrapper(), cts.Token));
    }
}
