using Alvezo.Modules.Feature.Https.HttpsCommand.Helper;
using Alvezo.Shared.Modules.Environment.Paths;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

/// <summary>
/// configuration stuff for command line like reading and handling reading source files etc
/// </summary>
internal class HttpsCommandsConfiguration
{
    /// <summary>
    /// Environment variables are added after the JSON files, so they override JSON values with the
    /// same key.
    /// </summary>
    public IConfiguration InitConfiguration(ILogger? externalLogger = null)
    {
        var builder = new ConfigurationBuilder();

        var logger = externalLogger ?? OutputLogger.GetLogger("", false);
        builder.AddDefaultJsonConfigurations(logger);
        builder.AddEnvironmentVariables();
        var configuration = builder.Build();
        return configuration;
    }
}
