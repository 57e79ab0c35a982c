using System;

namespace Alvezo.Metadata.Utilities.Interfaces
{
    /// <summary>
    /// Properties of one detected object as maintained by a tracker across frames.
    /// </summary>
    public interface IObjectProperties
    {
        DateTimeOffset CreatedTime { get; set; }
        Guid ObjectId { get; set; }
        /// <summary>
        /// Read-only here, unlike ObjectId, so callers cannot reassign it through this interface.
        /// </summary>
        long OnvifId { get; }
        MediaChannelKey MediaChannel { get; set; }
        DataNode.Group Buffer { get; }
        ObjectStatus.MotionStatus MotionStatus { get; }
        string Type { get; set; }
        // Assigned by tracker for best shot calculations etc.
        float Probability { get; }
        /// <summary>
        /// Settable, unlike Probability, so the best-shot selection can record the probability it
        /// used.
        /// </summary>
        float BestShotProbability { get; set; }
        /// <summary>
        /// Compare this instance against another <see cref="IObjectProperties"/> and
        /// apply any changes (motion status, position, probabilities, direction, speed, etc.).
        /// </summary>
        /// <param name="props">The incoming properties to compare against.</param>
        /// <param name="updatePosition">Whether the position (center/bounding-box) should be updated.</param>
        /// <returns>True if at least one property was updated; otherwise, false.</returns>
        bool Update(IObjectProperties props, bool updatePosition);

        float Direction { get; set; }

        float SpeedMs { get; set; }
        float CurrentSpeed { get; set; }
        
        TRect_f BoundingBox { get; set; }
        TPoint_f Center { get; set; }
        IMetaDataProperties AdditionalProperties { get; set; }
        DateTimeOffset LastUpdated { get; }
        /// <summary>
        /// Records another object by id as having been in contact with this one.
        /// </summary>
        void AddContact(Guid contactObjectID);
    }
}
