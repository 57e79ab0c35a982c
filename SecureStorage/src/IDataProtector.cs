/// <summary>
/// Reversible byte transform: RealFileSystem applies Protect before writing and Unprotect after
/// reading.
/// </summary>
public interface IDataProtector
{
    byte[] Protect(byte[] data);
    byte[] Unprotect(byte[] data);
}
