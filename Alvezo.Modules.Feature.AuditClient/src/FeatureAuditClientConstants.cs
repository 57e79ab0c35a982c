/*
 * Holds the prefix that turns an exporter name into a client key.
 */
namespace Alvezo.Modules.Feature.Audit.Client;

public class FeatureAuditClientConstants
{
    public static readonly string AuditHttpClientBaseName = "AuditClient_";
}
