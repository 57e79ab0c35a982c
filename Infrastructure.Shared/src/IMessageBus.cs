/*
 * Declares how to subscribe an async handler for raw byte payloads to a named exchange, and how to
 * get publishers bound to one exchange.
 */
using System;
using System.Threading.Tasks;

namespace Infrastructure.Shared
{
    public interface IMessageBus
    {
        ISubscription Subscribe(string exchange, SubscribeOptions options, Func<ReadOnlyMemory<byte>, Task> handler);
        IMessagePublisher CreatePublisher(string exchange);
    }
}
