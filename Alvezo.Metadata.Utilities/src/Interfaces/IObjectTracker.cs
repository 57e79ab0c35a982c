/*
 * Declares a tracker that takes metadata groups per camera asynchronously, exposes all tracks and
 * those chosen for pushing or sending, and offers start, stop and cleanup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alvezo.Metadata.Utilities.Interfaces
{
    public interface IObjectTracker
    {
        string McGlobalIdentifier { get; }
        int TrackCount { get; }
        Task NotifyObjectAsync(DataNode.Group metaData, string cameraIdentification);
        IEnumerable<IObjectTrack> GetTracks();
        IEnumerable<IObjectTrack> GetTracksToPush();
        IEnumerable<IObjectTrack> GetTracksToSend();
        void Start();
        void Stop();
        void CleanUpTracks();
    }
}
