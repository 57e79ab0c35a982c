namespace PluginLoader.Modules;

/// <summary>The descriptor of PTZModuleCommandsReflection (PTZModuleCommands.cs) is the one protoc builds from proto/PluginLoader/Modules/PTZModuleCommandsData.proto.</summary>
public static partial class PTZModuleCommandsReflection
{
    static PTZModuleCommandsReflection() => descriptor = PTZModuleCommandsDataReflection.Descriptor;
}
