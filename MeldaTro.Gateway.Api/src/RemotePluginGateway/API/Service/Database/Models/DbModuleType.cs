/*
 * Three module kinds; the later names are aliases, with Channel meaning Image.
 */
namespace RemotePluginGateway.API.Service.Database.Models;

public enum DbModuleType
{
    Image,
    Ptz,
    Io,

    ImageModule = Image,
    IoModule = Io,
    PtzModule = Ptz,
    Channel = Image,
}
