/*
 * Buffers audit entries for one destination in a bounded channel and starts a background sender
 * that drains it. The channel capacity comes from the client config. The sender is created lazily
 * on the first LogAudit, under a lock with a second null check so that one sender is started.
 * LogAudit blocks the caller until the entry fits in the channel or the timeout ends. Dispose
 * stops the sender, waits for it, and then completes the channel writer.
 */
using Alvezo.Modules.Feature.Audit.Client.Config;
using Alvezo.Modules.Feature.Audit.Client.Interfaces;
using Alvezo.Shared.Modules.Feature.Audit.Common;
using Alvezo.Shared.Modules.Feature.Audit.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Threading.Channels;

namespace Alvezo.Modules.Feature.Audit.Client;

public class AuditLogInstance : IAuditLogger, IDisposable
{
    private readonly ILogger<AuditLogInstance> _logger;
    private readonly IAuditClientFactory _clientFactory;
    private readonly IOptions<AuditPollySettingsConfig> _auditPollySettingsConfig;
    private readonly AuditDestination _destination;
    private readonly Channel<AuditLogEntryBase> _logEntries;
    private readonly int _maxSendQueueLogEntries = 1000;
    private volatile AuditLoggerSender? _auditLoggerSender;

    public AuditLogInstance(ILogger<AuditLogInstance> logger,
        AuditClientConfig optConfig,
        IAuditClientFactory clientFactory,
        IOptions<AuditPollySettingsConfig> auditPollySettingsConfig,
        AuditDestination destination)
    {
        // A null config falls back to a new AuditClientConfig, whose queue size defaults to 1000.
        var config = optConfig ?? new();
        _maxSendQueueLogEntries = config.MaxSendQueueLogEntries;
        // With the default full mode, writes wait when the capacity is reached instead of dropping
        // entries.
        _logEntries = Channel.CreateBounded<AuditLogEntryBase>(_maxSendQueueLogEntries);
        _logger = logger;
        _clientFactory = clientFactory;
        _auditPollySettingsConfig = auditPollySettingsConfig;
        _destination = destination;
    }

    private void CheckInitSender()
    {
        if (_auditLoggerSender == null)
        {
            lock (this)
            {
                if (_auditLoggerSender == null)
                {
                    _auditLoggerSender = new AuditLoggerSender(_logEntries, _clientFactory, _auditPollySettingsConfig, _destination, _logger);
                    // Run stops any earlier task and then starts the send loop on the thread pool;
                    // this wait covers only that start, not the sending of entries.
                    _auditLoggerSender.Run().Wait();
                }
            }
        }
    }

    public void LogAudit(AuditLogEntryBase baseEntry, TimeSpan? timeout = null)
    {
        if (baseEntry == null)
            throw new ArgumentNullException(nameof(baseEntry));

        // Without an explicit timeout, the caller waits at most 5 seconds for room in the queue.
        var timeoutValue = timeout ?? TimeSpan.FromSeconds(5); // Standard-Timeout
        CheckInitSender();
        using var cts = new CancellationTokenSource(timeoutValue);
        // TryWrite succeeds at once when there is room; only a full channel falls through to the
        // blocking WriteAsync, which the timeout token cancels.
        try
        {
            // Schreibe in den Channel mit Timeout
            if (!_logEntries.Writer.TryWrite(baseEntry))
                _logEntries.Writer.WriteAsync(baseEntry, cts.Token).AsTask().GetAwaiter().GetResult();
        }
        catch (OperationCanceledException) when (cts.Token.IsCancellationRequested)
        {
            // Only a cancellation caused by this call's own token becomes a TimeoutException;
            // other exceptions pass through unchanged.
            _logger.LogError($"Timeout occurred while writing to audit log after {timeoutValue.TotalSeconds} seconds.");
            throw new TimeoutException($"Failed to write to audit log within the specified timeout of {timeoutValue.TotalSeconds} seconds.");
        }
    }
    public void Dispose()
    {
        if (_auditLoggerSender != null)
        {
            lock (this)
            {
                if (_auditLoggerSender != null) // check again if the sender wasn't already disposed by another thread
                {
                    _auditLoggerSender.Stop().Wait(); // Stop the sender when the instance is disposed
                    _auditLoggerSender = null; // Prevent further access to the sender
                }
            }
        }
        // Once the writer is completed, TryWrite returns false and WriteAsync throws, so LogAudit
        // calls made after Dispose fail.
        _logEntries.Writer.TryComplete(); // Ensure that no more entries can be written
    }
}
