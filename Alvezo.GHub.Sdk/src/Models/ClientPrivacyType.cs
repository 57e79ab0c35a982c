namespace Alvezo.GHub.Sdk.Models
{

    /// <summary>
    /// The privacy type of the client. Static clients are always visible. Motion clients are only 
    /// visible when they produce motion.
    /// </summary>
    public enum ClientPrivacyType
    {
        /// <summary>
        /// Explicit values start at 1, so a default zero never matches either type.
        /// </summary>
        Static = 1,
        Motion = 2,
    }
}
