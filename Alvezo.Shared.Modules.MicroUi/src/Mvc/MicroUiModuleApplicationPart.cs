/*
 * Exposes a module's controller types to MVC discovery as an application part. Types re-enumerates
 * ApiControllers on every access, and the part's name includes the module name.
 */
namespace Alvezo.Shared.Modules.MicroUi.Mvc
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using Microsoft.AspNetCore.Mvc.ApplicationParts;

    internal class MicroUiModuleApplicationPart : ApplicationPart, IApplicationPartTypeProvider
    {
        public MicroUiModuleApplicationPart(IMicroUi module)
        {
            this.MicroUiModule = module;
        }

        public override string Name => $"MicroUi: {this.MicroUiModule.Name}";

        public IEnumerable<TypeInfo> Types => this.MicroUiModule.ApiControllers.Select(x => x.GetTypeInfo());

        public IMicroUi MicroUiModule { get; }
    }
}
