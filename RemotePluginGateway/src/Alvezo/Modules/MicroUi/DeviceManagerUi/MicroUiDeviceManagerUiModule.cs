using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.Extensions.FileProviders;

namespace Alvezo.Modules.MicroUi.DeviceManagerUi;

/// <summary>
/// The gateway's device manager web interface (hosted at "/" by Main), served from the module's static files.
/// </summary>
public class MicroUiDeviceManagerUiModule : MicroUiModuleBase
{
    public static void InitializeModule(IModuleInitialization init)
    {
        InitializeModuleBase<MicroUiDeviceManagerUiModule>(init, new MicroUi());
    }

    private class MicroUi : IMicroUi
    {
        public string Name => "device-manager-ui";
        public bool ProvidesApi => false;
        public bool ProvidesUi => true;
        public IFileProvider? StaticFilesProvider => null;
        public IEnumerable<string> IndexFiles => ["index.html", "index.htm"];
        public IEnumerable<Type> ApiControllers => [];
        public IEnumerable<Type> RequiredHostServices => [];
        public IEnumerable<OpenApiDocumentAccessor> OpenApiDocumentAccessors => [];
        public Func<RequestContext, Task>? DynamicIndexRequestHandler => null;
    }
}
