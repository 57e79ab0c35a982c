namespace Alvezo.GHub.Sdk.Utils
{
    /// <summary>
    /// Service types for the multi session SelroLix service
    /// </summary>
    public enum PredefinedServiceTypes
    {
        /// <summary>
        /// Names used as service types of the multi session SelroLix service.
        /// </summary>
        SelroLixWebAPI,
        GInsights,
        PluginLoader,
        SelroLix,
        Backend,
        Gateway,

    }
}
