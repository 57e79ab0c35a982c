namespace Alvezo.GHub.Sdk.Models
{
    /// <summary>
    /// Enum types of a resource UI
    /// </summary>
    public enum UITypes
    {
        /// <summary>
        /// Names which kind of UI a resource offers.
        /// </summary>
        Operation,
        Configuration,
        Custom
    }
}
