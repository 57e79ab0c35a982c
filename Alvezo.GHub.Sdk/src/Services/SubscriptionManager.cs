/*
 * Fans string messages out to any number of subscribers. Each subscriber owns its own unbounded
 * channel, stored in a concurrent dictionary under a fresh Guid. CreateSubscription registers a
 * channel, TryGetSubscription hands out its writer, and PublishAsync writes each message to every
 * registered channel. A channel whose writer has been completed is detected during the next
 * publish and dropped through RemoveSubscriptionAsync, which also completes writers itself. The
 * dictionary is the only shared state, so calls from several threads may interleave.
 */
using System.Collections.Concurrent;
using System.Threading.Channels;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Services;

/// <summary>
/// Manages event subscriptions and broadcasts events to subscribers using channels for thread-safe communication.
/// </summary>
internal class SubscriptionManager : ISubscriptionManager
{
    /// <summary>
    /// Removal takes the entry out before completing its writer, so a removed ID can no longer be
    /// found even if completion fails.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Channel<string>> _subscriptions = new();
    private readonly ILogger<SubscriptionManager> _logger;

    public SubscriptionManager(ILogger<SubscriptionManager> logger)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public Guid CreateSubscription()
    {
        var subscriptionId = Guid.NewGuid();
        
        // Create an unbounded channel for this subscription
        // Unbounded channels never block on write, allowing for flexible buffering
        var channel = Channel.CreateUnbounded<string>(new UnboundedChannelOptions
        {
            SingleWriter = false, // Multiple publishers can publish to the same subscription
            SingleReader = true   // Only one consumer reads from the channel
        });

        // TryAdd fails only if the fresh Guid is already a key, which is the case the exception
        // below covers.
        if (_subscriptions.TryAdd(subscriptionId, channel))
        {
            _logger.LogDebug("Created subscription {SubscriptionId}", subscriptionId);
            return subscriptionId;
        }

        throw new InvalidOperationException($"Failed to create subscription {subscriptionId}");
    }

    public bool TryGetSubscription(Guid subscriptionId, out ChannelWriter<string>? writer)
    {
        if (_subscriptions.TryGetValue(subscriptionId, out var channel))
        {
            writer = channel.Writer;
            return true;
        }

        writer = null;
        return false;
    }

    /// <summary>
    /// Returns false both for an unknown ID and when completing the writer throws, although in the
    /// second case the entry is already gone. TryComplete's own result is ignored, so an
    /// already-completed channel still yields true.
    /// </summary>
    public async Task<bool> RemoveSubscriptionAsync(Guid subscriptionId)
    {
        if (_subscriptions.TryRemove(subscriptionId, out var channel))
        {
            try
            {
                // Complete the channel writer to signal no more messages
                channel.Writer.TryComplete();
                
                _logger.LogDebug("Removed subscription {SubscriptionId}", subscriptionId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error completing channel for subscription {SubscriptionId}", subscriptionId);
            }
        }
        return false;
    }

    public async Task PublishAsync(string message, CancellationToken cancellationToken = default)
    {
        var deadSubscriptions = new List<Guid>();

        // Publish to all active subscriptions
        foreach (var (subscriptionId, channel) in _subscriptions)
        {
            try
            {
                // For an unbounded channel this finishes at once and returns false only after the
                // writer has been completed.
                var writeResult = await channel.Writer.WaitToWriteAsync(cancellationToken);
                if (!writeResult)
                {
                    // Channel is closed, mark for removal
                    deadSubscriptions.Add(subscriptionId);
                    continue;
                }
                
                if (channel.Writer.TryWrite(message))
                {
                    _logger.LogTrace("Published message to subscription {SubscriptionId}", subscriptionId);
                }
                else
                {
                    _logger.LogWarning("Failed to write to subscription {SubscriptionId}", subscriptionId);
                    deadSubscriptions.Add(subscriptionId);
                }
            }
            catch (ChannelClosedException)
            {
                _logger.LogDebug("Channel closed for subscription {SubscriptionId}", subscriptionId);
                deadSubscriptions.Add(subscriptionId);
            }
            catch (OperationCanceledException)
            {
                _logger.LogDebug("Publish cancelled");
                // Cancellation stops the whole publish and skips the cleanup loop, so dead
                // subscriptions found so far stay registered until a later publish.
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error publishing to subscription {SubscriptionId}", subscriptionId);
                deadSubscriptions.Add(subscriptionId);
            }
        }

        // Clean up dead subscriptions
        foreach (var deadId in deadSubscriptions)
        {
            // Removal waits until every subscriber has been tried, so cleanup never delays
            // delivery to the remaining channels.
            await RemoveSubscriptionAsync(deadId);
        }
    }

    public int GetSubscriptionCount()
    {
        // A point-in-time count that still includes channels completed by their users but not yet
        // dropped by a publish.
        return _subscriptions.Count;
    }
}
