/*
 * Serial lookups on a plugin loader: the next serial for a factory, or NotFound, and the list of
 * free serials. Either call can return Unavailable.
 */
using OneOf;
using OneOf.Types;
using MeldaTro.Gateway.Api.Results;

namespace RemotePluginGateway.API.Service;

public interface IPluginSerialProvider
{
    Task<OneOf<string, NotFound, Unavailable>> TryFindNextSerialAsync(Guid pluginLoaderId, string factoryName);
    Task<OneOf<IEnumerable<string>, Unavailable>> GetFreeSerialsAsync(Guid pluginLoaderId); 
}
