/*
 * Three match outcomes, serialized to JSON as member names.
 */
using System.Text.Json.Serialization;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.AutoCheck;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CertMatch
{
    CertName,
    Thumbprint,
    NotFound
}
