/*
 * Lets a caller hand in product version information through one Set call.
 */
namespace Alvezo.Modules.DefaultServices.Ports;

public interface IVersionConfiguration
{
    void Set(ProductVersionInfo info);
}
