// Stands in for RtspClientSharp's ConnectionParameters, RequiredTracks and RtpTransportProtocol
// (only the members MeldaTro.Lib.Onvif uses).
using System.Net;

namespace RtspClientSharp;

[Flags]
public enum RequiredTracks
{
    Video = 1,
    Audio = 2,
    Metadata = 4,
    All = Video | Audio | Metadata
}

/// <summary>UDP is accepted but served like TCP: RTP always comes interleaved on the RTSP connection.</summary>
public enum RtpTransportProtocol
{
    AutoDetect,
    TCP,
    UDP
}

public class ConnectionParameters
{
    public ConnectionParameters(Uri connectionUri, NetworkCredential credentials)
    {
        ConnectionUri = connectionUri;
        Credentials = credentials;
    }

    public Uri ConnectionUri { get; }
    public NetworkCredential Credentials { get; }
    public RequiredTracks RequiredTracks { get; set; } = RequiredTracks.All;
    public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromSeconds(10);
    public RtpTransportProtocol RtpTransport { get; set; } = RtpTransportProtocol.AutoDetect;
    public bool AllowInvalidCertificates { get; set; }
}
