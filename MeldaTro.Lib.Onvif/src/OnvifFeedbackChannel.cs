using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using MeldaTro.Api.Interfaces;
using MeldaTro.Api.Structures;
using MeldaTro.Sdk;
using PluginLoader;

namespace MeldaTro.Lib.Onvif
{
    /// <summary>
    /// Base class for Onvif implementations of the <see cref="IFeedbackChannel"/>
    /// The channel will query all connected cameras for streamable video inputs and other attributes
    /// which are reported to the Onvif UI.
    ///
    /// For this it will aggregate all Onvif specific settings into one combined list of
    /// camera head items, where each item represents a video input with its supported resolutions.
    /// For each head item a thumbnail image is obtained from the Onvif API.
    /// </summary>
    public class OnvifFeedbackChannel : IFeedbackChannel
    {
        private readonly ILogger _logger;
        private readonly OnvifMetaTools _onvifMetaTools;
        private readonly ConcurrentDictionary<CancellationTokenSource, byte> _cancellationTokenSource;

        public OnvifFeedbackChannel(ILogger logger)
        {
            _logger = logger;
            _onvifMetaTools = new OnvifMetaTools(logger);
            _cancellationTokenSource = new ConcurrentDictionary<CancellationTokenSource, byte>();
        }

        /// <summary>
        /// Returns the connection status, one head per video input numbered from 0 in the order
        /// reported, and any messages from the lookup.
        /// </summary>
        public async Task<(ConnectionSettingsFeedback.Types.CameraConnectionStatus, List<PluginLoader.CameraHead>, IEnumerable<string>)> GetConnectionFeedbackAsync(IBasePluginSettings pluginSettings)
        {
            using var cancellationTokenSource = new CancellationTokenSource();

            // A new request cancels every lookup still running, so only the latest call keeps
            // working against the camera.
            foreach (var fetchCancelToken in _cancellationTokenSource.Keys)
            {
                try
                {
                    await fetchCancelToken.CancelAsync();
                }
                catch (ObjectDisposedException)
                {
                    // That lookup already finished and released its source.
                }
            }
            // Registered after the others are cancelled so this call does not cancel its own
            // token.
            _cancellationTokenSource.TryAdd(cancellationTokenSource , 0);

            try
            {
                var (connectionChannelStatus, heads, messages) = await _onvifMetaTools.GetHeads(pluginSettings as PluginSettings, cancellationTokenSource.Token);

                var headId = 0;
                var cameraHeads = new List<PluginLoader.CameraHead>();
                foreach (var head in heads)
                {
                    cameraHeads.Add(new PluginLoader.CameraHead
                    {
                        HeadId = headId++,
                        IsPtz = head.IsPtz,
                        VideoSourceToken = head.VideoSourceToken,
                        PreviewImage = head.PreviewJPG != null ? Convert.ToBase64String(head.PreviewJPG) : string.Empty,
                        Resolutions = head.Resolutions.Wrap()
                    });
                }

                // Bugfix for a connection error that occurs when heads exceed 4MB
                // gRPC has a default max frame size of size 4MB when sent over http/1.1
                // On some systems the operating system may underestimate the gRPC ChannelPipeline frame size,
                // leading to HpackDecodingException https://github.com/grpc/grpc-dotnet/issues/468.
                // Discarding the JPGs as a workaround
                if (cameraHeads.Select(h => h.PreviewImage.Length).Sum() > 4000000)
                {
                    // Every preview is dropped, not only the large ones, so the heads still carry
                    // all their other data.
                    cameraHeads.ForEach(h => h.PreviewImage = string.Empty);
                }

                return (connectionChannelStatus, cameraHeads, messages);
            }
            finally
            {
                // Removed in finally so a failed or cancelled lookup never stays registered for
                // later calls to cancel again.
                _cancellationTokenSource.Remove(cancellationTokenSource, out _);
            }
        }
    }
}
