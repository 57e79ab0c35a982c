namespace Alvezo.Metadata.Utilities
{
    /// <summary>
    /// States advance in numeric order; FinalizedPushed is terminal.
    /// </summary>
    public enum TrackPushState
    {
        New = 0,          // Just created, no push needed yet (First push not yet performed)
        FirstSeen = 1,    // FirstSeen push done, waiting for update or timeout
        Updated = 2,      // Update push done, ready for best shot, timeout or update
        FinalizedPending = 3, // Timeout push to be pushed.
        FinalizedPushed = 4   // Timeout push done, no more pushes, processing done
    }
}
