/*
 * Wraps a channel's global identifier so keys compare by value.
 */
namespace Alvezo.Metadata.Utilities;

public sealed record MediaChannelKey(string GlobalChannelIdentifier);
