/*
 * Pairs a delegate with its owning module and a priority. Invoke runs the delegate and records any
 * exception in the module's ConfigureErrors instead of rethrowing, so a failing module does not
 * stop the loop that invokes the others.
 */
namespace Alvezo.Modules.ModuleBuilderInternal;

internal class ModuleOwnedDelegate<TArg>
{
    public int Priority {get;}
    public InternalModuleInfo ModuleInfo { get;}
    public Action<TArg> Delegate { get; }

    public ModuleOwnedDelegate(InternalModuleInfo moduleInfo, Action<TArg> @delegate, int priority)
    {
        ModuleInfo = moduleInfo;
        Delegate = @delegate;
        Priority = priority;
    }
    
    internal void Invoke(TArg localConfiguration)
    {
        try
        {
            Delegate?.Invoke(localConfiguration);
        }
        catch (Exception e)
        {
            ModuleInfo.ConfigureErrors.Add(e);
        }
    }
}
