/*
 * Per-module settings, bound from MicroUiModules:{module name}, that override the global ones. The
 * route templates add extra URLs that serve the index.
 */
namespace Alvezo.Shared.Modules.MicroUi
{
    using System.Collections.Generic;

    public class MicroUiModuleOptions<T>
    {
        public string? WwwRootDirPath { get; set; }

        public string? UiAssetsBasePath { get; set; }

        public bool ForcePhysicalStaticFiles { get; set; }

        public string? ApiBasePath { get; set; }

        public List<string> IndexHostingRouteTemplates { get; set; } = new();

    }
}
