/*
 * Signature for track-update callbacks; isNewTrack marks newly created tracks.
 */
using Alvezo.Metadata.Utilities.Interfaces;

namespace Alvezo.Metadata.Utilities
{
    public delegate void OnTrackUpdatedDelegate(IObjectTrack track, bool isNewTrack);
}
