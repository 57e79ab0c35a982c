using Alvezo.Modules.Interfaces;
using Alvezo.Apis.SelrolixActionMapping;
using Alvezo.Apis.MetadataInfo;
using Alvezo.Modules.MicroUi.MetadataMappingUi;

namespace MeldaTro.Gateway.SelroLix.MetadataMapping;

/// <summary>
/// Builder extensions for the SelroLix action mapping module.
/// </summary>
public static class ModuleBuilderExtensions
{
    /// <summary>
    /// Registers all SelroLix action mapping module dependencies on the builder.
    /// Always provides <see cref="Service.IGCoreActionMappingService"/>.
    /// </summary>
    public static IModuleBuilder AddMetadataMapping(this IModuleBuilder b)
        => b.AddModule<ApiSelrolixActionMappingModule>()
            .AddModule<ApiMetadataInfoModule>()
            .AddModule<MicroUiMetadataMappingUiModule>()
            .AddModule<SelroLixActionMappingModule>();
}
