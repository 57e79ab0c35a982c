/*
 * Mutable data holder for one video source: its token, snapshot URI, optional JPEG preview,
 * resolutions, PTZ flag and stream count.
 */
using System.Collections.Generic;

using PluginLoader;



namespace MeldaTro.Lib.Onvif
{
    public class CameraHead
    {
        public string VideoSourceToken { get; set; } = string.Empty;
        public string SnapshotUri { get; set; } = string.Empty;
        /// <summary>
        /// This is the only property that starts null; the others start empty, false or one.
        /// </summary>
        public byte[]? PreviewJPG { get; set; }
        public IEnumerable<ImageResolution> Resolutions { get; set; } = [];
        public bool IsPtz { get; set; } = false;
        public int MaxStreams { get; set; } = 1;
    }
}
