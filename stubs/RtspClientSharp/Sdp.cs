// Part of the RtspClientSharp stand-in: reads the media sections of a DESCRIBE answer.
namespace RtspClientSharp;

internal record SdpMedia(string Kind, int PayloadType, string Encoding, string? Control, Dictionary<string, string> Fmtp);

internal static class Sdp
{
    public static List<SdpMedia> Parse(string sdp)
    {
        var result = new List<SdpMedia>();
        string? kind = null, encoding = null, control = null;
        var pt = -1;
        var fmtp = new Dictionary<string, string>();
        void Flush()
        {
            if (kind != null) result.Add(new SdpMedia(kind, pt, encoding ?? "", control, fmtp));
        }
        foreach (var raw in sdp.Split('\n'))
        {
            var line = raw.Trim();
            if (line.StartsWith("m="))
            {
                Flush();
                var parts = line[2..].Split(' ');
                kind = parts[0];
                pt = parts.Length > 3 && int.TryParse(parts[3], out var p) ? p : -1;
                encoding = pt == 26 ? "JPEG" : null;
                control = null;
                fmtp = new Dictionary<string, string>();
            }
            else if (kind != null && line.StartsWith("a=rtpmap:"))
                encoding = line.Split(' ', 2)[1].Split('/')[0];
            else if (kind != null && line.StartsWith("a=control:"))
                control = line["a=control:".Length..];
            else if (kind != null && line.StartsWith("a=fmtp:"))
                foreach (var pair in line.Split(' ', 2).ElementAtOrDefault(1)?.Split(';') ?? [])
                {
                    var eq = pair.IndexOf('=');
                    if (eq > 0) fmtp[pair[..eq].Trim().ToLowerInvariant()] = pair[(eq + 1)..].Trim();
                }
        }
        Flush();
        return result;
    }
}
