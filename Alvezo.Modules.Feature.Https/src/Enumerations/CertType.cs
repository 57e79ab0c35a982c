/*
 * Keys the four certificate lists, and JSON reads and writes it by member name.
 */
using System.Text.Json.Serialization;

namespace Alvezo.Modules.Feature.Https.Enumerations;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CertType
{
    Authentication,
    Ssl,
    AuthClientSendToServer,
    ValidateServerSsl
};
