/*
 * Declares the asynchronous calls toward the core side: hardware enumeration, setup read and
 * apply, setup locking, client connect and disconnect notices, image, action, stream and module
 * announcements, a byte-array key-value store, and sync and digital-input state reports. Two reads
 * return a OneOf whose second case is Unavailable.
 */
using OneOf;
using MeldaTro.Gateway.Api.Results;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using Guid = System.Guid;

namespace MeldaTro.Gateway.Api.SelroLix;

public interface IGCoreApi
{
    /// <summary>
    /// The result is either the items enumerated for the given loader or Unavailable, so callers
    /// must match both cases.
    /// </summary>
    ValueTask<OneOf<IEnumerable<GetHardwareInfoResultItem>, Unavailable>> EnumerateHardwareInfosAsync(Guid pluginLoaderId);
    ValueTask<OneOf<HardwareSetup, Unavailable>> ReadConfigurationAsync();
    ValueTask<bool> ApplyConfigurationAsync(HardwareSetup setup);
    ValueTask<bool> LockSelroLixSetupAsync(string user, string userIP);
    ValueTask<bool> UnlockSelroLixSetupAsync();
    ValueTask ClientConnectedAsync(ClientInfo client, bool isReconnect);
    ValueTask ClientDisconnectedAsync(Guid clientId);

    ValueTask PushImageAsync(PushImageCommand image);

    ValueTask<ActionInfosWrapper> GetActionInfos();
    ValueTask<bool> PushAction(string action);

    ValueTask StreamTaskResponseAsync(Guid pluginId, Guid moduleId, Guid streamId, string streamTag);

    Task PublishImageStreams(Guid pluginId, Guid moduleId, IEnumerable<Guid> imageStreams);

    ValueTask ModuleCreatedAsync(Guid pluginId, PluginModuleInfo module);

    ValueTask StoreGlobalData(string key, byte[] value);
    ValueTask<byte[]> ReadGlobalData(string key);
    ValueTask<KeyValuePair<string, byte[]>[]> ReadAllGlobalData();
    ValueTask<bool> ClearGlobalData();

    ValueTask ReportSyncState(Guid pluginId, Guid moduleChannelId, ReportSyncStateCommand.Types.SyncState state);

    ValueTask DigitalInputStateChanged(Guid pluginId, Guid moduleChannelId, long inputId, DigitalInputStateChangedCommand.Types.InputState state);

}
