namespace Alvezo.Modules.Feature.SecureStorage
{
    /// <summary>Secure storage kept for the whole machine (registered by FeatureSecureStorage).</summary>
    public interface ISecureStorageLocalMachine : ISecureStorage
    {
    }

    /// <summary>Secure storage kept for the current user (registered by FeatureSecureStorage).</summary>
    public interface ISecureStorageCurrentUser : ISecureStorage
    {
    }
}
