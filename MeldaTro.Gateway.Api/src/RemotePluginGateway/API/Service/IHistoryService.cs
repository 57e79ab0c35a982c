using OneOf;
using OneOf.Types;
using MeldaTro.Gateway.Api.Results;

namespace RemotePluginGateway.API.Service;

public interface IHistoryEntry
{
    DateTimeOffset Time { get; }
}

/// <summary>
/// Records setup changes until the frontend has acknowledged and cleared them.
/// </summary>
public interface IHistoryService
{
    IEnumerable<IHistoryEntry> Entries { get; }

    event Action SetupApplied;

    /// <summary>
    /// To make sure the history is only deleted after the frontend has received and processed the full history
    /// DeletionTokens are required to clear the history. Only the last token is valid at any given time and every new token will invalidate the previous one.
    /// </summary>
    /// <returns>A Token that needs to be acknowledged by the frontend</returns>
    Guid CreateDeletionToken();

    /// <summary>
    /// Validates the DeletionToken and if valid deletes the history.
    /// </summary>
    /// <returns>Returns true if the token is valid and the history was cleared</returns>
    bool InvalidateDeletionToken(Guid token);
    /// <summary>
    /// Adds an entry to the history that is later pushed to the server.
    /// </summary>
    void AddEntry(IHistoryEntry entry);

    Task<bool> ReadSetupFromSelroLixAsync();

    /// <summary>
    /// Unavailable is a separate result from Error, so callers can tell an unreachable server apart
    /// from a failed push.
    /// </summary>
    Task<OneOf<Success, Error, Unavailable>> PushSetupToSelroLixAsync();
}
