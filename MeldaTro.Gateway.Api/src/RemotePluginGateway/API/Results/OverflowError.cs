/*
 * Result value carrying a maximum count and used as one case of AddPluginResult. new
 * OverflowError() gives MaxCount -1, but default(OverflowError) gives 0.
 */
namespace RemotePluginGateway.API.Results;

public struct OverflowError(int maxCount)
{
    public OverflowError() : this(-1)
    {
    }

    public int MaxCount { get; set; } = maxCount;
}
