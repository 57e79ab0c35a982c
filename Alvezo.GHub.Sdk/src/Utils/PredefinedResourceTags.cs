namespace Alvezo.GHub.Sdk.Utils
{

    /// <summary>
    /// These tags are optional. They help to group resources and to use them in filters.
    /// </summary>
    public enum PredefinedResourceTags
    {
        /// <summary>
        /// Media channel tag.
        /// A media channel will have one or more of the following tags describing its type:
        /// Video, Audio, Metadata, Text, Data
        /// </summary>
        mediachannel,
        /// <summary>
        /// Tag for camera resources, usable in filters like mediachannel.
        /// </summary>
        camera,
        Video,
    }
}
