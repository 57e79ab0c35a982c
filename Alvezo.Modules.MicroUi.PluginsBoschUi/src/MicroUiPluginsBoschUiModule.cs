/*
 * Registers a micro UI that serves only a UI and rewrites its index page on each request so the
 * page's base URL matches where the module is reached. At initialization one MicroUi instance is
 * logged and handed to the shared base setup. For an index request, the handler picks the first
 * existing index file, reads it whole, and inserts or replaces a base tag built from a sanitized
 * forwarded prefix plus the module's base path.
 */
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using System.Text;
using System.Text.RegularExpressions;

namespace Alvezo.Modules.MicroUi.PluginsBoschUi;

public class MicroUiPluginsBoschUiModule: MicroUiModuleBase
{
    /// <summary>
    /// Initialize the ui for the Bosch microUi testing plugin
    /// </summary>
    public static void InitializeModule(IModuleInitialization init)
    {
        // One instance is shared by the logging callback and the base initialization, so both see
        // the same Name.
        var microUi = new MicroUi();

        init.ConfigureServices((services) =>
        {
            var logger = services.ApplicationServices.GetRequiredService<ILogger<MicroUiPluginsBoschUiModule>>();
            logger.LogInformation("MicroUi module {name} added", microUi.Name);
        });

        InitializeModuleBase<MicroUiPluginsBoschUiModule>(init, microUi);
    }

    /// <summary>
    /// Microsoft.AspNetCore.StaticFiles is adjusting the request path that
    /// the prefix /UIhost-sample/webapp is removed. Using our own, custom
    /// middleware in app.UseDefaultFiles just forwards the request without
    /// adjusting the request path and we can read the index.html by our own.
    /// </summary>
    private class MicroUi: IMicroUi
    {
        public string Name => "plugins-bosch-ui";

        public bool ProvidesApi => false;

        public bool ProvidesUi => true;
        public IFileProvider? StaticFilesProvider => null;

        public IEnumerable<string> IndexFiles => new[] { "index.html", "index.htm" };

        public IEnumerable<Type> ApiControllers => _apiControllers;

        public IEnumerable<Type> RequiredHostServices => _requiredHostServices;

        public IEnumerable<OpenApiDocumentAccessor> OpenApiDocumentAccessors => _openApiDocumentAccessors;

        public Func<RequestContext, Task> DynamicIndexRequestHandler => HandleIndexRequest;

        private readonly Type[] _apiControllers = new Type[0];
        private readonly Type[] _requiredHostServices = new Type[0];
        private readonly OpenApiDocumentAccessor[] _openApiDocumentAccessors =
            new OpenApiDocumentAccessor[0];

        private async Task HandleIndexRequest(RequestContext context)
        {
            var response = context.HttpContext.Response;

            IFileInfo? indexFileInfo = null;

            // Files are tried in order, so index.html wins over index.htm when both exist.
            foreach (var indexFile in IndexFiles)
            {
                indexFileInfo = context.StaticFilesProvider.GetFileInfo(indexFile);

                if (indexFileInfo.Exists)
                {
                    break;
                }
            }

            // The null check covers an empty IndexFiles sequence, where the loop never runs.
            if (indexFileInfo is null || !indexFileInfo.Exists)
            {
                response.StatusCode = 404;
                return;
            }

            // Status and content type are set before the body is written, since headers cannot
            // change once the response starts.
            response.ContentType = "text/html";
            response.StatusCode = 200;

            using var reader = new StreamReader(indexFileInfo.CreateReadStream());

            string file = await reader.ReadToEndAsync();
            // The extra 50 characters of capacity leave room for the inserted base tag.
            StringBuilder sb = new StringBuilder(file.Length + 50);

            int baseElement = file.IndexOf("<base", StringComparison.OrdinalIgnoreCase);

            var prefixValue = context.HttpContext.Request.Headers.TryGetValue("X-Forwarded-Prefix", out var valueFromHeader) ? valueFromHeader.ToString() : string.Empty;
            // Sanitize and encode the prefix, as otherwise a vulnerability can be exploited. A very minimal alternative
            // here is to just remove everything that does not match a given whitelist.
            var prefix = Regex.Replace(prefixValue, "[^a-zA-Z0-9/_-]", string.Empty);

            if (baseElement != -1)
            {
                int endOfBaseTag = file.IndexOf(">", baseElement, StringComparison.OrdinalIgnoreCase);

                // The original base element, from "<base" through its first ">", is dropped and
                // the rebuilt tag takes its place.
                sb.Append(file, 0, baseElement);
                AppendBaseTag();
                sb.Append(file, endOfBaseTag + 1, file.Length - (endOfBaseTag + 1));
            }
            else
            {
                // Without a base element, the new tag goes right after the opening head tag.
                int head = file.IndexOf("<head", StringComparison.OrdinalIgnoreCase);
                if (head != -1)
                {
                    int endOfHeadTag = file.IndexOf(">", head, StringComparison.OrdinalIgnoreCase);

                    if (endOfHeadTag != -1)
                    {
                        sb.Append(file, 0, endOfHeadTag + 1);
                        AppendBaseTag();
                        sb.Append(file, endOfHeadTag + 1, file.Length - (endOfHeadTag + 1));
                    }
                }
            }
            // An empty builder means neither a base nor a usable head tag was found, so the file
            // is sent unchanged.
            if (sb.Length == 0)
            {
                sb.Append(file);
            }

            await response.WriteAsync(sb.ToString(), Encoding.UTF8, context.HttpContext.RequestAborted);

            // Captures sb, prefix and context. With prefix "/proxy" and base path "/plugins" it
            // writes <base href="/proxy/plugins/"/>. The trailing slash makes relative URLs
            // resolve inside the module path.
            void AppendBaseTag()
            {
                sb.Append("<base href=\"");
                sb.Append(prefix);
                sb.Append(context.ModuleUrlBasePath);
                sb.AppendLine("/\"/>");
            }
        }
    }
}
