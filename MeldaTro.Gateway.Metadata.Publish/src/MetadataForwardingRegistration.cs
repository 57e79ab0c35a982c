/*
 * Registers one shared bounded channel of forwarding items, with its reader and writer, as
 * singletons so every producer and the single consumer use the same queue.
 */
using System.Threading.Channels;
using Microsoft.Extensions.DependencyInjection;

namespace MeldaTro.Gateway.Metadata.Publish;

public static class MetadataForwardingRegistration
{
    public static void AddMetadataForwarding(this IServiceCollection services)
    {
        // Holds at most 50,000 items; when full, a new write discards the oldest queued item
        // instead of waiting, so producers never block.
        var ch = Channel.CreateBounded<ForwardMetadataItem>(new BoundedChannelOptions(50_000)
        {
            FullMode = BoundedChannelFullMode.DropOldest,
            SingleReader = true,
            SingleWriter = false,
            AllowSynchronousContinuations = false
        });

        // We need singletons for internal module and a public reader/writer for other modules
        services.AddSingleton(ch);
        services.AddSingleton(sp => sp.GetRequiredService<Channel<ForwardMetadataItem>>().Reader);
        services.AddSingleton(sp => sp.GetRequiredService<Channel<ForwardMetadataItem>>().Writer);
    }
}
