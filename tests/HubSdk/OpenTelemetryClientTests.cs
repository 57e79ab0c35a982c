using Alvezo.Modules.Feature.OpenTelemetry.Client;
using OpenTelemetry.Exporter;

namespace BackEnd.Tests.HubSdk;

public class OpenTelemetryClientTests
{
    [Fact]
    public void Default_exporter_follows_the_otlp_environment_variables()
    {
        var endpoint = Environment.GetEnvironmentVariable("OTEL_EXPORTER_OTLP_ENDPOINT");
        var protocol = Environment.GetEnvironmentVariable("OTEL_EXPORTER_OTLP_PROTOCOL");
        try
        {
            Environment.SetEnvironmentVariable("OTEL_EXPORTER_OTLP_ENDPOINT", null);
            Environment.SetEnvironmentVariable("OTEL_EXPORTER_OTLP_PROTOCOL", null);
            var plain = FeatureOpenTelemetryClient.GetDefaultTelemtryExporterConfig();
            Assert.Equal(("http://localhost:18889", OtlpExportProtocol.HttpProtobuf), (plain.Endpoint, plain.Protocol));

            Environment.SetEnvironmentVariable("OTEL_EXPORTER_OTLP_ENDPOINT", "http://127.0.0.1:4317");
            Environment.SetEnvironmentVariable("OTEL_EXPORTER_OTLP_PROTOCOL", " GRPC ");
            var set = FeatureOpenTelemetryClient.GetDefaultTelemtryExporterConfig();
            Assert.Equal(("http://127.0.0.1:4317", OtlpExportProtocol.Grpc), (set.Endpoint, set.Protocol));

            // An unknown protocol keeps HTTP/protobuf.
            Environment.SetEnvironmentVariable("OTEL_EXPORTER_OTLP_PROTOCOL", "udp");
            Assert.Equal(OtlpExportProtocol.HttpProtobuf, FeatureOpenTelemetryClient.GetDefaultTelemtryExporterConfig().Protocol);
        }
        finally
        {
            Environment.SetEnvironmentVariable("OTEL_EXPORTER_OTLP_ENDPOINT", endpoint);
            Environment.SetEnvironmentVariable("OTEL_EXPORTER_OTLP_PROTOCOL", protocol);
        }
    }
}
