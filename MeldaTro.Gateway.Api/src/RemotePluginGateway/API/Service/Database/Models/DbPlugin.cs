/*
 * Stored plugin record. LoaderId stays Guid.Empty until it is set, TypeName defaults to empty, and
 * factory, serial and display name are optional.
 */
namespace RemotePluginGateway.API.Service.Database.Models;

public class DbPlugin
{
    public Guid Id { get; set; }
    public Guid LoaderId { get; set; } = default;
    public string TypeName { get; set; } = string.Empty;
    public string? FactoryName { get; set; }
    public string? Serial { get; set; }
    public string? DisplayName { get; set; }
    public int MaxImageModules { get; set; }
}
