/*
 * Single access point to persistence. It exposes seven repositories: plugin settings, plugins,
 * modules, module settings, media channels, deletion tokens and global data. ClearAll reports its
 * outcome as a bool.
 */
using LiteDB;
using MeldaTro.Gateway.Api.Service.Database;
using RemotePluginGateway.API.Service.Database;
using Models.PluginLoader;
using MeldaTro.Gateway.Api.Service.Database.Models;

namespace RemotePluginGateway.API.Service;

public interface IDataService
{
    public IPluginSettingsRepository SettingsRepository { get; }
    public IPluginsRepository PluginsRepository { get; }

    public IModulesRepository ModulesRepository { get; }

    public IPluginModuleSettingsRepository PluginModuleSettingsRepository { get; }

    public IMediaChannelRepository MediaChannelRepository { get; }

    public IDeletionTokenRepository DeletionTokenRepository { get; }
    public IGlobalDataRepository GlobalDataRepository { get; }


    public bool ClearAll();
}
