using System.Text.RegularExpressions;

namespace MeldaTro.Gateway.Util;

public class PeerStringUtil
{
    /// <summary>
    /// Host allows only letters, dash, underscore and dot, so numeric IPv4 or IPv6 hosts do not
    /// match.
    /// </summary>
    private static readonly Regex _peerRegex = new Regex(@"(?<proto>[\w\d]+):(?<host>[a-zA-Z\-_.]+):(?<port>[\d]+)");

    /// <summary>
    /// Ports outside 0-65535 fail ushort parsing; on failure, host holds the whole input string.
    /// </summary>
    public static bool TryParsePeer(string peer, out string proto, out string host, out ushort port)
    {
        var m = _peerRegex.Match(peer);
        if (m.Success && ushort.TryParse(m.Groups["port"].Value, out port))
        {
            proto = m.Groups["proto"].Value;
            host = m.Groups["host"].Value;
            return true;
        }

        proto = string.Empty;
        host = peer;
        port = 0;
        return false;
    }
}
