/*
 * String-keyed DbGlobalData repository with typed read and write of a model per key, where reads
 * are nullable.
 */
using LiteDB;
using RemotePluginGateway.API.Service.Database;
using MeldaTro.Gateway.Api.Service.Database.Models;
using System.Text.Json;

namespace MeldaTro.Gateway.Api.Service.Database;

public interface IGlobalDataRepository : IBaseRepository<DbGlobalData,string>
{
    T? GetGlobalDataModel<T>(string key);
    bool SetGlobalData<T>(string key, T model);
}
