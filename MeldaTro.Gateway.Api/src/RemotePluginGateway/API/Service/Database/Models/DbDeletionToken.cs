/*
 * Persisted record with a single Guid; by LiteDB convention, a property named Id becomes the
 * document key.
 */
namespace RemotePluginGateway.API.Service.Database.Models;

public class DbDeletionToken
{
    public Guid Id { get; set; }
}
