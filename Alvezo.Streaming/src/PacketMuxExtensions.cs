/*
 * Drives a StreamPacketMux on the thread pool, handling one packet per loop turn until
 * cancellation is requested or the stream closes.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Streaming;

public static class PacketMuxExtensions
{
    public static Task RunAsync(this StreamPacketMux mux, CancellationToken cancel, ILogger logger)
    {
        // Because the token is passed to Task.Run, a token that is already cancelled stops the
        // loop from ever starting.
        return Task.Run(async () =>
        {
            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    var res = await mux.HandleOne(cancel);

                    // StreamClosed closes the mux and ends the task normally. UnknownChannel is
                    // only logged, and any other result moves on to the next packet.
                    switch (res.ResultType)
                    {
                        case PacketMuxResultType.StreamClosed:
                            await mux.CloseAsync(cancel);
                            return;
                        case PacketMuxResultType.UnknownChannel:
                            logger.LogWarning($"Unknown channel {res.Channel}");
                            break;
                    }
                }
                catch (OperationCanceledException e)
                {
                    // Logged and rethrown, so the loop ends and the returned task completes as
                    // cancelled or faulted instead of skipping the packet.
                    logger.LogTrace("Cancellation in packet mux extensions - stream meta/video data: {exception}", e.Message);
                    throw;
                }
                catch (Exception e)
                {
                    // Any other error is also rethrown after logging, which faults the returned
                    // task.
                    logger.LogError(e, "Exception in packet mux extensions - stream meta/video data: {exception}", e.Message);
                    throw;
                }
            }
        }, cancel);
    }
}
