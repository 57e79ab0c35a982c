using Alvezo.Shared.Modules;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;

namespace Alvezo.Apis.SelrolixActionMapping;

/// <summary>
/// Api module sepcification class.
/// </summary>
public class ApiSelrolixActionMappingModule : MicroUiModuleBase
{
    /// <summary>
    /// Initialize the Api module.
    /// </summary>
    public static void InitializeModule(IModuleInitialization init)
    {
        var microUi = new MicroUi();

        // Define own services.
        init.ConfigureServices(c => // IServiceConfiguration c
        {
            // Add logger to indicate that module has loaded successfully ...
            var logger = c.ApplicationServices.GetRequiredService<ILogger<ApiSelrolixActionMappingModule>>();
            logger.LogInformation("MicroUi module {name} added", microUi.Name);
        });

        // The host is handed the same MicroUi instance whose Name is logged above.
        InitializeModuleBase<ApiSelrolixActionMappingModule>(init, microUi);
    }

    private class MicroUi : IMicroUi
    {
        /// <summary>
        /// Name of the Module.
        /// </summary>
        /// <remarks>
        /// THIS MUST BE THE SAME AS YOU MICROSERVICE NAME AND CAN ONLY BE SET ONCE.
        /// </remarks>
        public string Name => "selrolix-action-mapping";

        /// <summary>
        /// Indicator, if module provides Http endpoints.
        /// </summary>
        public bool ProvidesApi => true;

        /// <summary>
        /// Indicator, if module provides UI.
        /// </summary>
        public bool ProvidesUi => false;

        /// <summary>
        /// Set the file provider for the static files in the <c>www</c> folder.
        /// </summary>
        public IFileProvider? StaticFilesProvider => null;


        /// <summary>
        /// Some index files that should be used.
        /// </summary>
        public IEnumerable<string> IndexFiles => new[] { "index.html", "index.htm" };

        /// <summary>
        /// Each controller here forwards to an implementation interface listed in the required host
        /// services below.
        /// </summary>
        private readonly Type[] _apiControllers =
        {
            typeof(SelroLixActionsController),
            typeof(EventMappingsController),
        };

        /// <summary>
        /// Gets an enumerable list of controller types that should be mapped as microservice controller endpoints.
        /// </summary>
        public IEnumerable<Type> ApiControllers => _apiControllers;

        private readonly Type[] _requiredHostServices =
        {
            typeof(IGCoreActionsController),
            typeof(IEventMappingsController),
            typeof(IRequireSetupAccessOperationFeature),
        };

        /// <summary>
        /// Get an enumeration of services that must be provided by the host.
        /// </summary>
        /// <remarks>
        /// All of these services must be available via microservice's <see cref="IServiceCollection"/> to get modules loaded.
        /// </remarks>
        public IEnumerable<Type> RequiredHostServices => _requiredHostServices;

        private readonly OpenApiDocumentAccessor[] _openApiDocumentAccessors =
        {
            new OpenApiDocumentAccessor("selrolix-action-mapping.yml", "selrolix-action-mapping.yml", () =>
            {
                var assembly = typeof(MicroUi).Assembly;
                // The resource name must match the logical name the YAML file is embedded under in
                // this assembly.
                using var documentStream = assembly.GetManifestResourceStream("documents.api.selrolix-action-mapping.yml");
                // A missing embedded resource yields an empty document rather than an exception,
                // so module loading does not fail on it.
                if (documentStream is null)
                {
                    return String.Empty;
                }
                using var reader = new StreamReader(documentStream);
                return reader.ReadToEnd();
            }),
        };

        public IEnumerable<OpenApiDocumentAccessor> OpenApiDocumentAccessors => _openApiDocumentAccessors;

        public Func<RequestContext, Task>? DynamicIndexRequestHandler => HandleIndexRequest;

        private async Task HandleIndexRequest(RequestContext context)
        {
            var response = context.HttpContext.Response;
            var fileInfo = (IFileInfo?)null;
            // The order of IndexFiles decides precedence, so index.html wins over index.htm. If
            // neither exists, fileInfo keeps the last probed entry, which is why Exists is checked
            // again below.
            foreach (var indexFile in IndexFiles)
            {
                fileInfo = context.StaticFilesProvider.GetFileInfo(indexFile);
                if (fileInfo.Exists)
                {
                    break;
                }
            }
            if (fileInfo is null || !fileInfo.Exists)
            {
                response.StatusCode = 404;
                return;
            }
            // Content type and status are set before any body is written, because headers cannot
            // change once the response has started.
            response.ContentType = "text/html";
            response.StatusCode = 200;
            using var reader = new StreamReader(fileInfo.CreateReadStream());
            var original = await reader.ReadToEndAsync();

            // The extra 50 characters of capacity leave room for the inserted base tag without
            // regrowing the builder.
            var sb = new System.Text.StringBuilder(original.Length + 50);
            // An existing base tag is replaced rather than a second one added, so relative URLs
            // resolve under the module's own path instead of the site root.
            var baseTagIndex = original.IndexOf("<base", StringComparison.OrdinalIgnoreCase);
            if (baseTagIndex != -1)
            {
                var baseTagCloseIndex = original.IndexOf(">", baseTagIndex, StringComparison.OrdinalIgnoreCase);
                sb.Append(original, 0, baseTagIndex);
                sb.Append("<base href=\"");
                // A trailing slash is appended after the base path so relative links resolve
                // inside the module folder and do not replace its last segment.
                sb.Append(context.ModuleUrlBasePath);
                sb.AppendLine("/\"/>");
                sb.Append(original, baseTagCloseIndex + 1, original.Length - baseTagCloseIndex - 1);
            }
            else
            {
                // Without a base tag, the new one goes right after the opening head tag so it
                // comes before any element that uses relative URLs.
                var headTagIndex = original.IndexOf("<head", StringComparison.OrdinalIgnoreCase);
                if (headTagIndex != -1)
                {
                    var headTagCloseIndex = original.IndexOf(">", headTagIndex, StringComparison.OrdinalIgnoreCase);
                    if (headTagCloseIndex != -1)
                    {
                        sb.Append(original, 0, headTagCloseIndex + 1);
                        sb.Append("<base href=\"");
                        sb.Append(context.ModuleUrlBasePath);
                        sb.AppendLine("/\"/>");
                        sb.Append(original, headTagCloseIndex + 1, original.Length - headTagCloseIndex - 1);
                    }
                }
                if (sb.Length == 0)
                {
                    sb.Append(original);
                }
            }
            // Passing RequestAborted stops the write when the client disconnects, so an abandoned
            // page load does not keep streaming.
            await response.WriteAsync(sb.ToString(), System.Text.Encoding.UTF8, context.HttpContext.RequestAborted);
        }
    }
}
