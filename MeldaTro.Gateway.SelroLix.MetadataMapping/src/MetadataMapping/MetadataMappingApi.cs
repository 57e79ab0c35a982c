/*
 * Registers the metadata-mapping API controllers and their services in the DI container. The
 * event-mapping and actions controllers, the metadata service and the extension schema cache are
 * singletons that live for the whole application. The setup-access operation feature and the
 * extensions controller are scoped, so one instance is created per request.
 */
using Alvezo.Apis.SelrolixActionMapping;
using Alvezo.Apis.MetadataInfo;
using Microsoft.Extensions.DependencyInjection;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.Controllers;
using MeldaTro.Gateway.Service;

namespace MeldaTro.Gateway.SelroLix.MetadataMapping;

public static class MetadataMappingApi
{
        public static void AddMetadataMapping(this IServiceCollection services)
        {
            services.AddSingleton<IEventMappingsController, EventMappingsApiController>();
            services.AddSingleton<IGCoreActionsController, SelroLixActionsApiController>();
            services.AddScoped<IRequireSetupAccessOperationFeature, RequireSetupAccessOperationFeature>();
            services.AddSingleton<IMetadataService, MetadataService>();
            services.AddSingleton<IExtensionSchemaCache, ExtensionSchemaCache>();
            services.AddScoped<IExtensionsController, MetadataApiController>();
        }
}
