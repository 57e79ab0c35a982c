/*
 * Global settings shared by all micro UI modules, each used whenever a module's own setting is
 * empty. The defaults are a wwwroot beside the application binaries, /app for UI assets and /api
 * for APIs.
 */
namespace Alvezo.Shared.Modules.MicroUi
{
    using System;
    using System.IO;

    public class MicroUiModuleGlobalOptions
    {
        public const string SectionName = "MicroUiModules";

        public MicroUiModuleGlobalOptions()
        {
            WwwRootDirPath = Path.Join(AppContext.BaseDirectory, "wwwroot");
            UiAssetsBasePath = "/app";
            ApiBasePath = "/api";
        }

        public string? WwwRootDirPath { get; set; }

        public string? UiAssetsBasePath { get; set; }

        public bool ForcePhysicalStaticFiles { get; set; }

        public string? ApiBasePath { get; set; }
    }
}
