/*
 * Registers the SelroLix adapters as singletons, then starts a background loop that reads each
 * metadata event frame, maps it to action strings and pushes each string through the core API
 * until the reader returns null.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.SelroLix.Service;
using RemotePluginGateway.API.Service;

namespace MeldaTro.Gateway.SelroLix;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Singleton registration means MapActions and all other consumers share one ProtoSelroLixApi
    /// and one mapping manager.
    /// </summary>
    public static void AddSelroLixApi(this IServiceCollection services) {
        services.AddSingleton<IGCoreApi, ProtoSelroLixApi>();
        services.AddSingleton<ISetupConverterService, SetupConverterService>();
        services.AddSingleton<IGCoreActionMappingManager, SelroLixActionMappingManager>();
    }
    /// <summary>
    /// Must be called on the built provider. It returns at once after starting the loop, and the
    /// loop's task is not kept, so nothing waits on it or stops it apart from a null frame.
    /// </summary>
    public static void MapActions(this IServiceProvider services) {
        var metadataSource= services.GetRequiredService<MeldaTro.Metadata.IMetadataSource>();
        var allEventsReader= metadataSource.CreateReader(MeldaTro.Metadata.EventFilter.Instance);
        var selrolixMapping= services.GetRequiredService<IGCoreActionMappingManager>();
        var selrolixApi= services.GetRequiredService<IGCoreApi>();
        var logger= services.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>()
            .CreateLogger("SelroLixActionMapping");
        Task.Factory.StartNew(async () =>
        {
            while(true)
            {
                try {
                    var frame= await allEventsReader.ReadFrameAsync();
                    // A null frame is the only exit from the loop.
                    if(frame is null)
                    {
                        break;
                    }
                    var actions= await selrolixMapping.MapToSelroLixActionStringsAsync(frame.Data);
                    foreach(var i in actions)
                    {
                        if(string.IsNullOrWhiteSpace(i))
                        {
                            continue;
                        }
                        // The bool from PushAction is ignored, so a rejected action is neither
                        // logged nor retried.
                        await selrolixApi.PushAction(i);
                    }
                } catch(Exception ex) {
                    // Errors from reading, mapping or pushing are logged and the loop goes on to
                    // the next frame, so one bad frame does not stop mapping.
                    logger.LogError(ex, "Error while mapping selrolix actions");
                }
            }
        }, TaskCreationOptions.LongRunning);
    }
}
