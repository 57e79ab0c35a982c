/*
 * Declares a disposable sender of raw byte messages; no exchange is passed on each call.
 */
using System;

namespace Infrastructure.Shared
{
    public interface IMessagePublisher : IDisposable
    {
        void PublishMessage(ReadOnlySpan<byte> message);
    }
}
