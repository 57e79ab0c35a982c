/*
 * LiteDB document holding a raw byte payload under a string key.
 */
using LiteDB;

namespace MeldaTro.Gateway.Api.Service.Database.Models;

public class DbGlobalData
{
    [BsonId]
    public required string Key { get; set; }
    
    public required byte[] Data { get; set; }
    
}
