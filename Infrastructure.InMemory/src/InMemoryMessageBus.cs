/*
 * Routes published byte messages to in-process subscribers, keyed by exchange name. Each exchange
 * holds one optional shared queue, whose handlers take turns receiving messages, plus a list of
 * independent queues that each receive every message. Publishing copies the message once and
 * writes it to each of these unbounded channels. A background loop per queue drains its channel
 * and hands each message to a handler in pooled memory. The per-exchange list doubles as the lock
 * that guards both that list and creation of the shared queue.
 */
using System.Buffers;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading.Channels;
using Infrastructure.Shared;

namespace Infrastructure.InMemory;

public class InMemoryMessageBus : IMessageBus
{
    /// <summary>
    /// Per exchange: the shared round-robin queue, which is null until the first shared subscriber
    /// arrives, and the independent queues.
    /// </summary>
    private readonly ConcurrentDictionary<string, (Subscription?, List<Subscription>)> _exchanges = new();

    public ISubscription Subscribe(string exchange, SubscribeOptions options, Func<ReadOnlyMemory<byte>, Task> handler)
    {
        var subscription = _exchanges.GetOrAdd(exchange, _ => (null, []));
        if (options.SharedQueue)
        {
            lock (subscription.Item2)
            {
                // Re-read under the lock, since another caller may have created the shared queue
                // after the GetOrAdd above.
                subscription = _exchanges[exchange];
                if (subscription.Item1 == null)
                {
                    subscription.Item1 = new Subscription(null);
                    // The tuple is a value copy, so the new shared queue must be stored back into
                    // the dictionary before Publish and later subscribers can see it.
                    _exchanges[exchange] = subscription;
                    Task.Run(subscription.Item1.ProcessQueue);
                }

                lock (subscription.Item1.Handler)
                    subscription.Item1.Handler.Add(handler);
                return new SharedSubscription(handler, subscription.Item1);
            }
        }

        // An independent queue with a single handler, which receives every message published to
        // the exchange.
        var queueSubscription = new Subscription(subscription.Item2) { Handler = [handler] };
        Task.Run(queueSubscription.ProcessQueue);
        lock (subscription.Item2)
            subscription.Item2.Add(queueSubscription);
        return queueSubscription;
    }

    public IMessagePublisher CreatePublisher(string exchange)
    {
        return new InMemoryMessagePublisher(this, exchange);
    }

    private void Publish(string exchange, ReadOnlySpan<byte> message)
    {
        // One array is written to all queues, and each consumer copies it again before calling its
        // handler.
        byte[] mess = message.ToArray();
        // If nobody has ever subscribed to this exchange, the message is dropped.
        if (!_exchanges.TryGetValue(exchange, out var exch)) return;

        if (!_exchanges.TryGetValue(exchange, out var subscriptions)) return;
        subscriptions.Item1?.Queue.Writer.TryWrite(mess);

        if (subscriptions.Item2.Count == 0) return;

        lock (subscriptions.Item2)
            foreach (var sub in subscriptions.Item2)
                sub.Queue.Writer.TryWrite(mess);
    }


    private class Subscription : ISubscription
    {
        public List<Func<ReadOnlyMemory<byte>, Task>> Handler;
        public Channel<byte[]> Queue;
        private readonly List<Subscription>? _subscriptions;
        private volatile uint _handlerIndex;
        private CancellationTokenSource _cancelProcess;

        public Subscription(List<Subscription>? subscriptions)
        {
            _subscriptions = subscriptions;
            Handler = [];
            Queue = System.Threading.Channels.Channel.CreateUnbounded<byte[]>();
            _cancelProcess = new CancellationTokenSource();
        }

        public void Unsubscribe(Func<ReadOnlyMemory<byte>, Task> handler)
        {
            lock (Handler)
            {
                Handler.Remove(handler);
            }
        }

        public void Unsubscribe()
        {
            _cancelProcess.Cancel();
            _cancelProcess.Dispose();
            lock (_subscriptions!)
                _subscriptions.Remove(this);
        }

        public void Publish(ReadOnlySpan<byte> message)
        {
            Func<ReadOnlyMemory<byte>, Task> handler;
            lock (Handler)
            {
                if (Handler.Count == 0) return;
                // Round-robin choice: with 3 handlers and an index of 4, handler 4 % 3 = 1 runs.
                handler = Handler[(int)(_handlerIndex % Handler.Count)];
            }
            // The pool may return a larger buffer, hence the slice to the message length. The
            // buffer goes back to the pool once the handler's task completes.
            IMemoryOwner<byte> mem = MemoryPool<byte>.Shared.Rent(message.Length);
            message.CopyTo(mem.Memory.Span);
            handler(mem.Memory[..message.Length]).ContinueWith(_ => mem.Dispose());
            Interlocked.Increment(ref _handlerIndex);
        }

        public async Task ProcessQueue()
        {
            CancellationToken token = _cancelProcess.Token;
            // Loops until Unsubscribe cancels the token.
            while (await Queue.Reader.WaitToReadAsync(token))
                while (Queue.Reader.TryRead(out var message))
                    Publish(message);
        }

        public void Dispose()
        {
            Unsubscribe();
        }
    }

    private class SharedSubscription : ISubscription
    {
        private readonly Func<ReadOnlyMemory<byte>, Task> _handler;
        private readonly Subscription _subscription;

        public SharedSubscription(Func<ReadOnlyMemory<byte>, Task> handler, Subscription subscription)
        {
            _handler = handler;
            _subscription = subscription;
        }

        /// <summary>
        /// Removes only this handler, so the shared queue and its loop keep running for the others.
        /// </summary>
        public void Unsubscribe()
        {
            _subscription.Unsubscribe(_handler);
        }

        public void Dispose()
        {
            Unsubscribe();
        }
    }

    private class InMemoryMessagePublisher : IMessagePublisher
    {
        private readonly InMemoryMessageBus _bus;
        private readonly string _exchange;

        public InMemoryMessagePublisher(InMemoryMessageBus bus, string exchange)
        {
            _bus = bus;
            _exchange = exchange;
        }

        public void PublishMessage(ReadOnlySpan<byte> message)
        {
            _bus.Publish(_exchange, message);
        }

        /// <summary>
        /// The publisher holds nothing of its own to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
