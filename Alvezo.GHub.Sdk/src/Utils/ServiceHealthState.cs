using System.Text.Json.Serialization;
using Alvezo.GHub.Sdk.Converters;

namespace Alvezo.GHub.Sdk.Utils
{
    /// <summary>
    /// Enum types of service health state
    /// </summary>
    [JsonConverter(typeof(ServiceHealthStateConverter))]
    public enum ServiceHealthState
    {
        /// <summary>
        /// Serialized through ServiceHealthStateConverter; the default zero value is shsDead, while
        /// rhsUnknown-style -1 marks an unknown state.
        /// </summary>
        shsDead,            // dead, perform service restart
        shsInitializing,    // during start, next state is shsAlive
        shsAlive,           // fully operational
        shsWarning,         // some problems exits, but not fatal
        shsError,           // service is running, but restart recommended
        shsUnknown = -1
    }
}
