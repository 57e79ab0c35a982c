/*
 * Holds one link's hash in the chain that server audit entries extend.
 */
namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    public record AuditHashChainEntry(string Hash);
}
