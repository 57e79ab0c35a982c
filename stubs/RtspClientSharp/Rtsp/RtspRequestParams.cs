// Stands in for RtspClientSharp's RtspRequestParams and RtspClientException.
namespace RtspClientSharp.Rtsp;

public class RtspRequestParams
{
    public CancellationToken Token { get; set; }
}

/// <summary>An RTSP failure; a timeout carries a TimeoutException, an unreachable host a SocketException inside.</summary>
public class RtspClientException : Exception
{
    public RtspClientException(string message, Exception? innerException = null) : base(message, innerException) { }
}
