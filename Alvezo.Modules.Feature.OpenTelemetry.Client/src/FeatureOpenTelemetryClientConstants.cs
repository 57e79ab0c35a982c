/*
 * Holds the shared name under which InitializeModule registers the OpenTelemetry HttpClient.
 */
namespace Alvezo.Modules.Feature.OpenTelemetry.Client
{
    public class FeatureOpenTelemetryClientConstants
    {
        public static readonly string HttpClientOTELBaseName = "CaltarixOTELHttpClient";
    }
}
