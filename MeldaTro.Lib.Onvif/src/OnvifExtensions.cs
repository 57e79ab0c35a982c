/*
 * Extension helpers that compare ONVIF camera resolutions and video encoder configurations with
 * requested settings, copy credentials, and rebuild service URIs from connection settings. The
 * encoder checks that take an ImageResolution convert it to a VideoResolution or VideoResolution2
 * and delegate to the matching overload, which then calls the resolution comparisons. The URI
 * helpers keep the path and query of the given URI and replace only its scheme, host and port.
 */
namespace MeldaTro.Lib.Onvif
{
    using System;
    using System.Net;
    using PluginLoader;
    using MeldaTro.Sdk;
    using ServiceReference1;

    public static class OnvifExtensions
    {
        public static void CopyFrom(this NetworkCredential destination, NetworkCredential source)
        {
            // Only the user name and password are copied; the destination's Domain stays as it
            // was.
            destination.UserName = source.UserName;
            destination.Password = source.Password;
        }

        public static bool IsEquivalentTo(this VideoResolution? current, ImageResolution other)
        {
            // A null current resolution gives false: null compared with a width is false, so the
            // Height access after && is never reached.
            return current?.Width == other.Width && current.Height == other.Height;
        }

        public static bool IsEquivalentTo(this VideoResolution? current, VideoResolution other)
        {
            return current?.Width == other.Width && current.Height == other.Height;
        }

        public static bool IsEquivalentTo(this VideoResolution2? current, VideoResolution2 other)
        {
            return current?.Width == other.Width && current.Height == other.Height;
        }

        public static bool IsEquivalentTo(this VideoResolution2? current, ImageResolution other)
        {
            return current?.Width == other.Width && current.Height == other.Height;
        }

        /// <returns>True if the current settings of the <see cref="VideoEncoderConfiguration"/> match the parameters.</returns>
        public static bool IsEquivalentTo(
            this VideoEncoderConfiguration configuration,
            VideoEncoding codec,
            ImageResolution resolution,
            int gopSize,
            int bitRate,
            int encodingInterval)
        {
            // Wraps the width and height in a VideoResolution so the check runs through the
            // VideoResolution overload below.
            return IsEquivalentTo(
                configuration,
                codec,
                new VideoResolution
                {
                    Width = resolution.Width,
                    Height = resolution.Height
                },
                gopSize,
                bitRate,
                encodingInterval);
        }

        /// <returns>True if the current settings of the <see cref="VideoEncoderConfiguration"/> match the parameters.</returns>
        public static bool IsEquivalentTo(
            this VideoEncoderConfiguration configuration,
            VideoEncoding codec,
            VideoResolution resolution,
            int gopSize,
            int bitRate,
            int encodingInterval)
        {
            // All five settings must match. A missing H264 or RateControl section makes its lifted
            // comparison false, so, for example, an H264 configuration whose H264 section is null
            // is never equivalent.
            return configuration.Encoding == codec &&
                   configuration.Resolution.IsEquivalentTo(resolution) &&
                   configuration.H264?.GovLength == gopSize &&
                   configuration.RateControl?.BitrateLimit == bitRate &&
                   configuration.RateControl?.EncodingInterval == encodingInterval;
        }

        /// <returns>True if the current settings of the <see cref="VideoEncoder2Configuration"/> match the parameters.</returns>
        public static bool IsEquivalentTo(
            this VideoEncoder2Configuration configuration,
            string codec,
            ImageResolution resolution,
            int gopSize,
            int bitRate)
        {
            return IsEquivalentTo(
                configuration,
                codec,
                new VideoResolution2
                {
                    Width = resolution.Width,
                    Height = resolution.Height
                },
                gopSize,
                bitRate);
        }

        /// <returns>True if the current settings of the <see cref="VideoEncoder2Configuration"/> match the parameters.</returns>
        public static bool IsEquivalentTo(
            this VideoEncoder2Configuration configuration,
            string codec,
            VideoResolution2 resolution,
            int gopSize,
            int bitRate)
        {
            // Unlike the first encoder check, the GOV length counts only when GovLengthSpecified
            // is true, so an unspecified length matches any gopSize. No encoding interval is
            // compared, and the codec is compared as a string. A null RateControl still gives
            // false.
            return configuration.Encoding == codec &&
                   configuration.Resolution.IsEquivalentTo(resolution) &&
                   (configuration.GovLength == gopSize || !configuration.GovLengthSpecified) &&
                   configuration.RateControl?.BitrateLimit == bitRate;
        }

        public static Uri WithHttp(this Uri uri, BaseConnectionSettings connectionSettings)
        {
            var port        = connectionSettings.UseHTTPS ? connectionSettings.HTTPSPort : connectionSettings.Port;
            var scheme      = connectionSettings.UseHTTPS ? "https" : "http";

            // UriBuilder copies the path, query and user info from uri, so only the three assigned
            // parts change.
            var uriBuilder = new UriBuilder(uri)
            {
                Scheme = scheme,
                Host   = connectionSettings.Host,
                Port = (int)port
            };
            return uriBuilder.Uri;
        }

        public static Uri WithRtsp(this Uri uri, BaseConnectionSettings connectionSettings)
        {
            // Always uses RTSPPort, whatever UseHTTPS says, since RTSP has its own port setting.
            var uriBuilder = new UriBuilder(uri)
            {
                Scheme = "rtsp",
                Host   = connectionSettings.Host,
                Port = (int)connectionSettings.RTSPPort
            };
            return uriBuilder.Uri;
        }
    }
}
