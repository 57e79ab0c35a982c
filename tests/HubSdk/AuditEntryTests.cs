using System.Globalization;
using Alvezo.Shared.Modules.Feature.Audit.Common;

namespace BackEnd.Tests.HubSdk;

public class AuditEntryTests
{
    [Fact]
    public void Client_entry_keeps_its_metadata_across_the_wire()
    {
        var sent = new AuditLogEntryBase(AuditLogSeverity.Critical, ("user", "admin"), ("Severity", "overwritten"));
        var received = new AuditLogEntryBase(sent.ToAuditLogEntry());

        Assert.Equal(AuditLogSeverity.Critical, received.Severity);
        Assert.Equal(sent.ClientInstanceId, received.ClientInstanceId);
        Assert.Equal(sent.ClientTimestamp.ToUnixTimeMilliseconds(), received.ClientTimestamp.ToUnixTimeMilliseconds());
        Assert.Contains("\"user\":\"admin\"", received.AuditJsonMessage);

        // An entry built from an object, or with no parameters, carries its severity too.
        foreach (var other in new[] { new AuditLogEntryBase(AuditLogSeverity.Critical, new { user = "admin" }), new AuditLogEntryBase(AuditLogSeverity.Critical) })
            Assert.Equal(AuditLogSeverity.Critical, new AuditLogEntryBase(other.ToAuditLogEntry()).Severity);
    }

    [Fact]
    public void Server_entries_chain_by_hash()
    {
        var entry = new AuditLogEntryBase(AuditLogSeverity.Normal, ("action", "login"));
        var first = new AuditLogEntryServerBase(entry, new AuditHashChainEntry(""));
        var second = new AuditLogEntryServerBase(entry, first.Hash);

        string Recompute(AuditLogEntryServerBase e, string previous) => AuditLogEntryServerBase.CalculateHash(
            e.AuditJsonMessage + e.ServerInstanceId.ToString("N") +
            e.ServerTimestamp.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture) +
            e.ClientInstanceId.ToString("N") + e.ClientTimestamp.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture) + previous);

        Assert.Matches("^[0-9a-f]{64}$", second.Hash.Hash);
        Assert.Equal(second.Hash.Hash, Recompute(second, first.Hash.Hash));
        Assert.NotEqual(second.Hash.Hash, Recompute(second, "tampered"));
    }
}
