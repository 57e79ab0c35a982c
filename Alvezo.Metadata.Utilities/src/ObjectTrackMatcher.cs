/*
 * Two ways to pick the existing track for an incoming detection. `IDTrackMatcher` matches on equal
 * `ObjectId`. `EuclidianTrackMatcher` picks the track whose bounding box is nearest within
 * `MaxMatchDistance`. `CalcDistancesTo` lists distances to all tracks other than the detection's
 * own id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvezo.Metadata.Utilities.Interfaces;

namespace Alvezo.Metadata.Utilities {

    public class IDTrackMatcher : IObjectTrackMatcher {
        public IObjectTrack? Match(TObjectProperties objectProperties, List<IObjectTrack> trackList) {
            // Returns null for an empty list, null properties or an empty Guid, so detections
            // without an id never match.
            if ((trackList.Count > 0) && (objectProperties != null)) {
                if (!objectProperties.ObjectId.Equals(Guid.Empty)) {
                    // If several tracks share the id, the first in list order wins.
                    return trackList.FirstOrDefault(a => a.Properties.ObjectId.Equals(objectProperties.ObjectId));
                }
            }
            return null;
        }
    }


    public class EuclidianTrackMatcher : IObjectTrackMatcher {

        public EuclidianTrackMatcher() {
            MaxMatchDistance = 0.05;
        }
        public double MaxMatchDistance { get; set; }

        public IObjectTrack? Match(TObjectProperties objectProperties, List<IObjectTrack> trackList) {
            var minDistance = double.MaxValue;
            IObjectTrack? minTrack = null;
            foreach (var track in trackList) {

                var dist = MetaDataUtilFunctions.CalcEuklidianDistance2D(objectProperties.BoundingBox, track.Properties.BoundingBox);
                // Tracks farther than the limit are never chosen, so the result is null when none
                // is close enough. Strict `<` keeps the earlier of two equally distant tracks.
                if (dist < minDistance && dist <= MaxMatchDistance) {
                    minDistance = dist;
                    minTrack = track;
                }
            }
            return minTrack;
        }

        public Dictionary<IObjectTrack, double> CalcDistancesTo(TObjectProperties objectProperties, List<IObjectTrack> trackList) {

            var distances = new Dictionary<IObjectTrack, double>();
            foreach (var track in trackList) {
                // The track carrying the detection's own id is skipped.
                if (!track.Properties.ObjectId.Equals(objectProperties.ObjectId)) {
                    var dist = MetaDataUtilFunctions.CalcEuklidianDistance2D(objectProperties.BoundingBox, track.Properties.BoundingBox);
                    // `Dictionary.Add` throws if the same track appears twice in the list.
                    distances.Add(track, dist);
                }
            }
            return distances;
        }
    }
}
