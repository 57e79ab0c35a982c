/*
 * LiteDB model for a plugin name and a server string; both default to empty rather than null.
 */
using LiteDB;

namespace RemotePluginGateway.API.Service.Database.Models;

public class DbEssentials
{
    public string PluginName { get; set; } = string.Empty;
    public string Server { get; set; } = string.Empty;

    [BsonCtor]
    public DbEssentials()
    {
    }
}
