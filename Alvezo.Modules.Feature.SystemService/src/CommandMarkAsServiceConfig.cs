/*
 * Holds a settable command word for service mode, defaulting to "runasservice".
 */
namespace Alvezo.Modules.Feature.SystemService;

public class CommandMarkAsServiceConfig
{
    public string CommandRunAsService { get; set; } = "runasservice";
}
