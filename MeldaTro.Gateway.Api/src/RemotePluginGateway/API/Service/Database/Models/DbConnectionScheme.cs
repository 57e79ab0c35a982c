/*
 * Connection scheme choice between HTTP and HTTPS; Http is zero, so it is the default.
 */
namespace RemotePluginGateway.API.Service.Database.Models;

public enum DbConnectionScheme
{
    Http,
    Https
}
