/*
 * Immutable record pairing a topic string with a value string, compared by value on both fields.
 */
namespace Alvezo.GHub.Sdk;

public record MessageItem(string Topic, string Value);
