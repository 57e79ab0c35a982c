/*
 * Stored module record that links a module Guid to its owning plugin. It also holds a local index,
 * the module type, an optional display name, and PTZ and metadata flags.
 */
namespace RemotePluginGateway.API.Service.Database.Models;

public class DbModule
{
    public Guid Id { get; set; }
    public Guid PluginId { get; set; }
    public int LocalId { get; set; }
    public DbModuleType Type { get; set; }
    public string? DisplayName { get; set; }
    public bool UsePTZ { get; set; }
    public bool SendMetaData { get; set; }
}
