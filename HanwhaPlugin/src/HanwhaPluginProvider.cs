using MeldaTro.Api.Interfaces;
using MeldaTro.Lib.Onvif;
using MeldaTro.Sdk;
using Microsoft.Extensions.Logging.Abstractions;

namespace HanwhaPlugin;

/// <summary>
/// The provider the loader finds in this assembly: describes the Hanwha plugin, its default settings and the
/// ONVIF feedback channel that validates them.
/// </summary>
public class HanwhaPluginProvider : PluginProviderBase<HanwhaRemotePlugin>
{
    protected override IBasePluginSettings GetPluginDefaultSettings() =>
        PluginSettings.Create<HanwhaPluginIndividualSettings>(1);

    protected override PluginDefinition GetPluginDefinition() => new("Hanwha");

    protected override IFeedbackChannel? GetFeedbackChannel() => new OnvifFeedbackChannel(NullLogger.Instance);
}
