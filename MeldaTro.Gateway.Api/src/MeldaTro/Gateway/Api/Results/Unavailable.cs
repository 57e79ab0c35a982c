namespace MeldaTro.Gateway.Api.Results;

/// <summary>
/// Result marker: the core or a loader could not be reached. Its default value is the whole result.
/// </summary>
public readonly struct Unavailable;
