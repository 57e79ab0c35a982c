/*
 * Declares a disposable track for one detected object, exposing its properties, local first-seen
 * and last-updated times, current push state and whether it is finalized, plus update, timeout and
 * push checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Alvezo.Metadata.Utilities.Interfaces
{
    public interface IObjectTrack : IDisposable
    {
        DateTimeOffset FirstSeenLocal { get; }
        DateTimeOffset LastUpdatedLocal { get; }
        IObjectProperties Properties { get; }
        TrackPushState CurrentPushState { get; }
        string? LastReasonForChange { get; }
        bool IsFinalized { get; }
        string Update(TObjectProperties props, bool updatePosition);
        void RefreshStates();
        TimeSpan Age();
        bool PushMetaDataRequired(int pushSpan_ms);
        bool IsTimeout(int maxTimeNoUpdate_ms);
        void AddContact(IObjectProperties props);
        /// <summary>
        /// NotNullWhen(true) tells nullable analysis that imageBuffer is non-null whenever this
        /// returns true.
        /// </summary>
        bool TryGetImageBuffer([NotNullWhen(true)] out DataNode.Group? imageBuffer);
        string ForceInitialBestShot();
    }
}
