/*
 * Result value carrying a module limit. new ModuleLimitExceeded() chains to MaxCount -1, while
 * default(ModuleLimitExceeded) still gives 0.
 */
namespace RemotePluginGateway.API.Results;

public struct ModuleLimitExceeded(int maxCount)
{
    public ModuleLimitExceeded() : this(-1)
    {
    }

    public int MaxCount { get; set; } = maxCount;
}
