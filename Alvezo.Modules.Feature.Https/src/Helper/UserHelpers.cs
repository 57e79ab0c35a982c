namespace Alvezo.Modules.Feature.Https.Helper;

public static class UserHelpers
{
    /// <summary>
    /// True for an elevated administrator on Windows and for root elsewhere.
    /// </summary>
    public static bool CheckIsAdmin() => Environment.IsPrivilegedProcess;
}
