/*
 * Holds stream settings whose Resolution starts as a new ImageResolution.
 */
using PluginLoader;

namespace MeldaTro.Sdk;

public class DSSStreamParams
{
    public ImageResolution Resolution { get; set; } = new ImageResolution();
}
