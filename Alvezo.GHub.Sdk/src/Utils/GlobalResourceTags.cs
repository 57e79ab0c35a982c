namespace Alvezo.GHub.Sdk.Utils
{
    /// <summary>
    /// These tags are optional. Using them helps to depict a tree structure.
    /// </summary>
    public enum GlobalResourceTags
    {
        /// <summary>
        /// Device tag.
        /// A device can have child resources.
        /// Additionally a device will have one or more of the following tags describing its device type: camera, switch, ptz, i/o, gmodule
        /// </summary>
        device,
        /// <summary>
        /// Service-Tag.
        /// A service can have child resources.
        /// Can have one of the following sub tags: SiteService, ServiceProxy, EventBroker, SelroLix, ServiceRegistry, ...
        /// </summary>
        service,
        /// <summary>
        /// Virtual resource tag.
        /// A virtual resource can have child resources.
        /// This is the main tag to select a particular channel of a device.
        /// </summary>
        virtualresource,
        MediaSource
    }
}
