/*
 * The same four kinds as Enumerations.CertType under different member names, serialized by name.
 */
using System.Text.Json.Serialization;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.AutoCheck;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CertType
{
    Auth,
    Ssl,
    AuthClientToServer,
    ValidateServerSsl
}
