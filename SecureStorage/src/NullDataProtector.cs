/// <summary>
/// Passes bytes through unchanged, meeting IDataProtector without any encryption.
/// </summary>
public class NullDataProtector : IDataProtector
{
    public byte[] Protect(byte[] data)
    {
        return data;
    }

    public byte[] Unprotect(byte[] data)
    {
        return data;
    }
}
