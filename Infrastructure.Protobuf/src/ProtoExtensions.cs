using System;
using System.Threading.Tasks;
using Google.Protobuf;
using System.Runtime.Serialization;
using Infrastructure.Shared;

namespace Infrastructure.Protobuf
{
    /// <summary>
    /// Provides extension methods for working with Google Protocol Buffers (protobuf) messages and bus integration.
    /// </summary>
    public static class ProtoExtensions
    {
        /// <summary>
        /// Serializes the specified message to its binary representation and publishes it using the specified publisher.
        /// </summary>
        /// <typeparam name="TMessage">The type of the message to serialize and publish. Must implement IMessage<TMessage>.</typeparam>
        /// <param name="publisher">The message publisher to which the serialized message data will be written.</param>
        /// <param name="message">The message instance to serialize. Cannot be null.</param>
        /// <exception cref="SerializationException">Thrown if message serialization fails and returns null.</exception>
        public static void Publish<TMessage>(this IMessagePublisher publisher, TMessage message) where TMessage : IMessage<TMessage>
        {
            // ToByteArray throws on a null message before any publishing happens; a message with
            // no fields set yields an empty array, not null, and is still published.
            var bytes = message.ToByteArray();
            if (bytes == null)
            {
                throw new SerializationException("Could not serialize message");
            }

            // Only the encoded bytes are handed on; the receiving side must know the message type
            // to decode them.
            publisher.PublishMessage(bytes);
        }

        /// <summary>
        /// Creates a new publisher for the specified Protocol Buffers message type and exchange using the provided message
        /// bus.
        /// </summary>
        /// <typeparam name="TMessage">The type of the Protocol Buffers message to publish. Must implement IMessage<TMessage>.</typeparam>
        /// <param name="bus">The message bus used to create the publisher. Cannot be null.</param>
        /// <param name="exchange">The name of the exchange to which messages will be published.</param>
        /// <returns>A ProtoMessagePublisher<TMessage> instance that can be used to publish messages of type TMessage to the
        /// specified exchange.</returns>
        public static ProtoMessagePublisher<TMessage> CreateProtoPublisher<TMessage>(
            this IMessageBus bus,
            string exchange) where TMessage : IMessage<TMessage>
        {
            // Each call asks the bus for a fresh publisher bound to the exchange; the wrapper adds
            // only the typed encoding step.
            return new ProtoMessagePublisher<TMessage>(bus.CreatePublisher(exchange));
        }

        /// <summary>
        /// Subscribes to a message bus for messages of a specific type and invokes the provided handler when a message is
        /// received.
        /// </summary>
        /// <typeparam name="TMessage">The type of message to subscribe to. Must implement IMessage<TMessage>.</typeparam>
        /// <param name="bus">The message bus instance to subscribe to. Cannot be null.</param>
        /// <param name="exchange">The name of the exchange to which the subscriber will bind.</param>
        /// <param name="options">Options that configure the subscription.</param>
        /// <param name="parser">The message parser used to deserialize incoming messages of type TMessage. Cannot be null.</param>
        /// <param name="handler">The asynchronous function to invoke with each deserialized message of type TMessage. Cannot be null.</param>
        public static void Subscribe<TMessage>(
            this IMessageBus bus,
            string exchange,
            SubscribeOptions options,
            MessageParser<TMessage> parser,
            Func<TMessage, Task> handler) where TMessage : IMessage<TMessage>
        {
            // The handler is wrapped so the bus deals only in raw bytes; callers never see the
            // encoded payload, only decoded messages.
            bus.Subscribe(exchange, options, message =>
            {
                // A payload that is not valid protobuf makes ParseFrom throw rather than return
                // null, so such messages are not skipped here and the exception leaves the
                // callback.
                var msg = parser.ParseFrom(message.Span);
                // A null result is treated as a skipped message: the callback completes without
                // invoking the handler.
                if (msg == null)
                {
                    return Task.CompletedTask;
                }

                // The handler's task is returned rather than awaited here, so its completion and
                // any fault flow back to the bus.
                return handler(msg);
            });
    }
    }

    /// <summary>
    /// Provides functionality for publishing Protocol Buffers messages of a specified type using an underlying message
    /// publisher.
    /// </summary>
    /// <typeparam name="TMessage">The type of Protocol Buffers message to publish. Must implement the IMessage interface.</typeparam>
    public class ProtoMessagePublisher<TMessage> where TMessage : IMessage<TMessage>
    {
        private IMessagePublisher publisher;

        /// <summary>
        /// Initializes a new instance of the ProtoMessagePublisher<TMessage> class using the specified message publisher.
        /// </summary>
        /// <param name="publisher">The message publisher to be used for sending Protocol Buffers messages.</param>
        public ProtoMessagePublisher(IMessagePublisher publisher)
        {
            this.publisher = publisher;
        }

        /// <summary>
        /// Publishes the specified Protocol Buffers message using the underlying publisher.
        /// </summary>
        /// <param name="message">The Protocol Buffers message instance to publish. Cannot be null.</param>
        public void PublishMessage(TMessage message)
        {
            // Unlike the Publish extension, there is no null check on the encoded bytes here.
            this.publisher.PublishMessage(message.ToByteArray());
        }
    }
}
