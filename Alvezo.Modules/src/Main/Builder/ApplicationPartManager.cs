using Microsoft.AspNetCore.Mvc.ApplicationParts;

namespace Alvezo.Modules.Main.Builder;

/// <summary>
///     Own copy of the ASP.NET CORE application part manager, used to find controllers in our web APIs.
/// </summary>
public class ApplicationPartManager
{
    public IList<ApplicationPart> ApplicationParts { get; } = new List<ApplicationPart>();

    public IList<IApplicationFeatureProvider> FeatureProviders { get; } = new List<IApplicationFeatureProvider>();

    /// <summary>
    /// Every provider that handles this feature type gets all application parts, in provider list
    /// order; with no matching provider the feature stays as it was passed in.
    /// </summary>
    public void PopulateFeature<TFeature>(TFeature feature)
    {
        foreach (var provider in FeatureProviders.OfType<IApplicationFeatureProvider<TFeature>>())
            provider.PopulateFeature(ApplicationParts, feature);
    }
}
