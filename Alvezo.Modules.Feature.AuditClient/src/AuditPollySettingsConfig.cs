/*
 * Default retry and circuit breaker settings that AuditLoggerSender uses when no other values are
 * bound.
 */
namespace Alvezo.Modules.Feature.Audit.Client;

public class AuditPollySettingsConfig
{
    public int RetryCount { get; set; } = 10;
    public int RetryBaseDelaySeconds { get; set; } = 5;
    public int CircuitBreakerFailureThreshold { get; set; } = 10;
    public int CircuitBreakerDurationSeconds { get; set; } = 120;
}
