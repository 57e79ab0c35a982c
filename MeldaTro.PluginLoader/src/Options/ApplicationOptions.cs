/*
 * Loader settings that RemotePluginLoader reads for the plugin directory, server URL, client id
 * and name.
 */
namespace MeldaTro.PluginLoader.Options;

public class ApplicationOptions
{
    public const string Application = "Application";
    public string PluginPath { get; set; }
    public string Url { get; set; }
    public string ClientId { get; set; }
    public string LoaderName { get; set; }
}
