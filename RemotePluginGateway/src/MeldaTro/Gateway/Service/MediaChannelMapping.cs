/*
 * An immutable value of a media channel id plus its global and local ids.
 */
namespace MeldaTro.Gateway.Service;

public readonly record struct MediaChannelMapping(Guid MediaChannelId, int GlobalId, int LocalId);
