/*
 * Six connection outcomes, with Ok as the default, serialized to JSON as member names.
 */
using System.Text.Json.Serialization;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.AutoCheck;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ConnectionResult
{
    Ok,
    SslCertMissing,
    ClientToServerAuthCertMissing,
    ValidateServerSllCertMissing,
    FailedToConnect,
    Error
}
