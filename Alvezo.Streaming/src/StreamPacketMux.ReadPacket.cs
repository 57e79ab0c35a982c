using System.Buffers;
using Microsoft.Extensions.Logging;

namespace Alvezo.Streaming;


public partial class StreamPacketMux 
{
  // The constructor and _logger are in StreamPacketMux.cs.

  /// <summary>
  /// Any read error is logged and disposes the mux, and the caller then sees false just as at end
  /// of stream.
  /// </summary>
  public async Task<bool>  ReadPacket(CancellationToken cancel)
  {
    try
    {
      return await _stream.ReadOneAsync(cancel);
    }
    catch (Exception e)
    {
      _logger.Log(LogLevel.Error, e,"invalid data packet-stream");
      Dispose();
      return false;
    }
  }
}
