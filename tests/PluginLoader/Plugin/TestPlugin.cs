using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Modules;
using PluginLoader.Enums;

namespace LoaderTestPlugin;

// A small plugin built on the SDK for the loader tests.
public class TestPluginProvider : PluginProviderBase<TestPlugin>
{
    protected override IBasePluginSettings GetPluginDefaultSettings() => MeldaTro.Sdk.PluginSettings.Create(1);
    protected override PluginDefinition GetPluginDefinition() => new("TestPlugin");
}

public class TestPlugin : PluginBase
{
    public TestPlugin()
    {
        AddModuleCapability<IIOModule, TestIoModule>();
        AddModuleCapability<IMetadataModule, TestMetadataModule>();
    }

    protected override void OnDispose()
    {
    }
}

public class TestIoModule : IOModuleBase
{
    protected override DigitalInputState GetInputState(long inputId) => default;
    protected override DigitalOutputState GetOutputState(long outputId) => default;
    protected override void SetDigitalOutput(long outputId, DigitalOutputState outputState) { }
    protected override void OnDispose() { }
}

public class TestMetadataModule : MetadataModuleBase
{
}
