using System.Text.Json.Serialization;
using Alvezo.GHub.Sdk.Converters;

namespace Alvezo.GHub.Sdk.Utils
{
    /// <summary>
    /// Enum types of a resource health state
    /// </summary>
    [JsonConverter(typeof(ResourceHealthStateConverter))]
    public enum ResourceHealthState
    {
        /// <summary>
        /// Serialized through ResourceHealthStateConverter; values start at 0 and rhsUnknown is -1,
        /// so the default value is rhsConnected, not unknown.
        /// </summary>
        rhsConnected,
        rhsDisconnected,
        rhsWarning,
        rhsError,
        rhsUnknown = -1
    }
}
