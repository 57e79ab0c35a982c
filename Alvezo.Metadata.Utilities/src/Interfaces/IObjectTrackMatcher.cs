/*
 * Matches incoming object properties to a track in a list, or null.
 */
using System.Collections.Generic;

namespace Alvezo.Metadata.Utilities.Interfaces
{
    public interface IObjectTrackMatcher
    {
        IObjectTrack? Match(TObjectProperties objectProperties, List<IObjectTrack> trackList);
    }
}
