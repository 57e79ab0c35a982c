using System.Text;

namespace Alvezo.GHub.Sdk.Models;

/// <summary>
/// Service IDs carry the service's 4-character code in their first four bytes; the rest is random,
/// so every call gives a new ID. Without a code the ID is fully random.
/// </summary>
public static class Guids
{
    public static Guid CreateServiceId(string? service4cc)
    {
        var bytes = Guid.NewGuid().ToByteArray();
        if (!string.IsNullOrEmpty(service4cc))
        {
            var code = Encoding.ASCII.GetBytes(service4cc.PadRight(4).Substring(0, 4));
            Array.Copy(code, bytes, 4);
        }
        return new Guid(bytes);
    }
}
