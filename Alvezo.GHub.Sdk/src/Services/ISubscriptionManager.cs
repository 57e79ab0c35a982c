using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Alvezo.GHub.Sdk.Services
{
    /// <summary>
    /// Interface for server-side telemetry subscriptions
    /// </summary>
    public interface ISubscriptionManager
    {
        /// <summary>
        /// Creates a new subscription
        /// </summary>
        /// <returns>Subscription ID</returns>
        Guid CreateSubscription();

        /// <summary>
        /// Gets a subscription's write channel
        /// </summary>
        bool TryGetSubscription(Guid subscriptionId, out ChannelWriter<string> writer);

        /// <summary>
        /// Removes a subscription
        /// </summary>
        /// <returns>True if the subscription was removed, false if it wasn't found</returns>
        Task<bool> RemoveSubscriptionAsync(Guid subscriptionId);

        /// <summary>
        /// Publishes a message to all subscriptions
        /// </summary>
        /// <param name="message">The JSON message to send</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task PublishAsync(string message, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the current subscription count
        /// </summary>
        int GetSubscriptionCount();
    }
}
