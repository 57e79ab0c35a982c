using PluginLoader;

namespace MeldaTro.Gateway
{
    public static class PluginLoaderWrapperExtensions
    {
        /// <summary>
        /// Module ids with the full names of their module types.
        /// </summary>
        public static Dictionary<Guid, string> GetValueWithStringTypes(this GuidTypeDictWrapper wrapper) =>
            wrapper.Value.ToDictionary(kv => Guid.Parse(kv.Key), kv => kv.Value.FullName);
    }

    public static class PluginLoaderClientCommandExtensions
    {
        /// <summary>
        /// Sends a command without waiting for its answer.
        /// </summary>
        public static void SendCommand(this MeldaTro.Api.Interfaces.IPluginLoaderClient client, PluginCommandWrapper command) =>
            _ = client.SendCommandAsync(command, CancellationToken.None);
    }
}

namespace MeldaTro.Gateway.Module
{
    public static class PluginLoaderClientValidateExtensions
    {
        /// <summary>
        /// Asks the loader to check a settings section of a plugin type; the answer carries the camera feedback.
        /// </summary>
        public static Task<PluginCommandReturnValue> ValidateSettings(this MeldaTro.Api.Interfaces.IPluginLoaderClient client,
            Guid pluginLoaderId, string pluginType, PluginLoader.Enums.SettingsSection section, string settings) =>
            client.SendCommandAsync(new PluginCommandWrapper
            {
                ClientId = pluginLoaderId,
                ValidateSettingsParams = new ValidateSettingsParams { Section = section, Settings = settings, PluginType = pluginType }
            }, CancellationToken.None);
    }
}
