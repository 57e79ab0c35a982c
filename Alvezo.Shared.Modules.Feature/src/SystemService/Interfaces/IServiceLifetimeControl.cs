/*
 * Minimal synchronous start and stop contract for a service's lifetime.
 */
namespace Alvezo.Shared.Modules.Feature.SystemService.Interfaces;

public interface IServiceLifetimeControl
{
    void Start();
    void Stop();
}
