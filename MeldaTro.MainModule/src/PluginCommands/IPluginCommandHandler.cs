/*
 * Declares the server-command operations: HandlePluginCommandAsync takes a wrapped command and
 * dispatches it, and each other method takes one parameter type and returns a
 * PluginCommandReturnValue.
 */
using PluginLoader;


namespace MeldaTro.MainModule.PluginCommands
{
    public interface IPluginCommandHandler
    {
        public Task<PluginCommandReturnValue> HandlePluginCommandAsync(PluginCommandWrapper command,  CancellationToken cancellationToken);
        public PluginCommandReturnValue CreateInstance(CreatePluginInstanceParams p);
        public PluginCommandReturnValue EnumeratePluginTypes(EnumeratePluginTypesParams p);
        public PluginCommandReturnValue EnumeratePluginInstances(EnumeratePluginInstancesParams p);
        public PluginCommandReturnValue RemoveInstance(RemovePluginInstanceParams p);
        public PluginCommandReturnValue ResetMeldaTro(ResetPluginsParams p);
        public PluginCommandReturnValue ClientAvailable(ClientAvailableParams p);
    }
}
