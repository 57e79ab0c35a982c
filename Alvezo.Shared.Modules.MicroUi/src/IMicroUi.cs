/*
 * Describes a module that can serve a UI, an API or both: its name, its files, controller types,
 * OpenAPI documents, required host services and an optional dynamic index handler.
 */
namespace Alvezo.Shared.Modules.MicroUi
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Microsoft.Extensions.FileProviders;

    public interface IMicroUi
    {
        string Name { get; }

        bool ProvidesUi { get; }

        bool ProvidesApi { get; }

        IEnumerable<string> IndexFiles { get; }

        IFileProvider? StaticFilesProvider { get; }

        IEnumerable<Type> ApiControllers { get; }

        IEnumerable<Type> RequiredHostServices { get; }

        IEnumerable<OpenApiDocumentAccessor> OpenApiDocumentAccessors { get; }

        Func<RequestContext, Task>? DynamicIndexRequestHandler { get; }
    }
}
