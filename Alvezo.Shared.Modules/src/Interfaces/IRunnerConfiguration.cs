/*
 * Contract for replacing the runner through an override factory and fetching user objects of
 * reference type.
 */
namespace Alvezo.Shared.Modules.Interfaces
{
    public interface IRunnerConfiguration
    {
        void OverrideRunner(IOverrideApplicationRunnerFactory overrideRunnerFactory);
        
        T GetUserObject<T>() where T : class;
    }
}
