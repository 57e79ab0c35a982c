/*
 * Declares a synchronous callback that receives the exchange name with each raw message payload.
 */
using System;

namespace Infrastructure.Shared
{
    public interface IMessageHandler
    {
        void HandleMessage(string exchange, ReadOnlySpan<byte> message);
    }
}
