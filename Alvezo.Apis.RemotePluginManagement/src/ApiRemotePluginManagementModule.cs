/*
 * Registers a module that exposes remote plugin management API controllers and an embedded OpenAPI
 * YAML document, with no UI of its own. InitializeModule builds one MicroUi description, logs its
 * name from a service-configuration callback, and passes it to InitializeModuleBase. MicroUi lists
 * the controller types to expose, the host services it declares as required, and an OpenAPI
 * document read from an embedded resource on demand. Its index handler serves the first existing
 * index file from the request's static file provider, rewriting or inserting a base tag so
 * relative links resolve under the module's URL path.
 */
using System.Text;
using Alvezo.Shared.Modules;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.Apis.RemotePluginManagement
{
    public class ApiRemotePluginManagementModule: MicroUiModuleBase
    {
        private class MicroUi : IMicroUi
        {
            private readonly Type[] _apiControllers = new[]
            {
                typeof(PluginsController),
                typeof(ModulesController),
                typeof(MediaChannelsController),
                typeof(PluginLoadersController),
                typeof(HistoryController),
                typeof(SetupEditModeController),
            };
            /// <summary>
            /// Besides the six controller interfaces, two operation-feature interfaces are also
            /// declared as required from the host.
            /// </summary>
            private readonly Type[] _requiredHostServices = new[]
            {
                typeof(IPluginsController),
                typeof(IModulesController),
                typeof(IMediaChannelsController),
                typeof(IPluginLoadersController),
                typeof(IHistoryController),
                typeof(ISetupEditModeController),
                typeof(IRequireSetupAccessOperationFeature),
                typeof(IGeneratesHistoryEntryOperationFeature),
            };
            private readonly OpenApiDocumentAccessor[] _openApiDocumentAccessors;

            public MicroUi()
            {
                // Built in the constructor rather than as a field initializer, because it uses the
                // instance property Name, which field initializers cannot reference.
                _openApiDocumentAccessors = new[]
                {
                    new OpenApiDocumentAccessor(Name + ".yml", Name + ".yml", () =>
                    {
                        // The resource name is fixed; if the assembly lacks that resource, the
                        // accessor yields an empty string instead of throwing.
                        using var yamlStream =
                            typeof(ApiRemotePluginManagementModule).Assembly.GetManifestResourceStream("documents.api.remote-plugin-management.yml");
                        if (yamlStream == null)
                            return string.Empty;
                        using var yamlStreamReader = new StreamReader(yamlStream!);
                        return yamlStreamReader.ReadToEnd();
                    })
                };
            }
            
            public string Name => "remote-plugin-management";

            public bool ProvidesApi => true;

            public bool ProvidesUi => false;

            /// <summary>
            /// No static files are supplied here; the index handler reads from the provider carried
            /// by the request context instead.
            /// </summary>
            public IFileProvider StaticFilesProvider => null!;

            public IEnumerable<string> IndexFiles => new[] { "index.html", "index.htm" };
            public IEnumerable<Type> ApiControllers => _apiControllers!;
            public IEnumerable<Type> RequiredHostServices => _requiredHostServices;
            public IEnumerable<OpenApiDocumentAccessor> OpenApiDocumentAccessors => _openApiDocumentAccessors;
            public Func<RequestContext, Task>? DynamicIndexRequestHandler => HandleIndexRequest;

            private async Task HandleIndexRequest(RequestContext context)
            {
                var response = context.HttpContext.Response;
                IFileInfo? indexFileInfo = null;
                // The loop keeps the last looked-up file even when it is missing, so the check
                // below tests Exists again; the value stays null only if IndexFiles were empty.
                foreach(var indexFile in IndexFiles)
                {
                    indexFileInfo = context.StaticFilesProvider.GetFileInfo(indexFile);
                    if(indexFileInfo.Exists)
                        break;
                }
                if(indexFileInfo == null || indexFileInfo.Exists == false)
                {
                    response.StatusCode = StatusCodes.Status404NotFound;
                    return;
                }

                response.ContentType = "text/html";
                response.StatusCode = StatusCodes.Status200OK;
                using var reader = new StreamReader(indexFileInfo.CreateReadStream());
                var content = await reader.ReadToEndAsync();
                
                // The extra capacity leaves room for the inserted base tag.
                var sb = new StringBuilder(content.Length + 50);

                void AppendBaseTag()
                {
                    sb.Append("<base href=\"");
                    sb.Append((string)context.ModuleUrlBasePath);
                    sb.AppendLine("/\"/>");
                }

                // Replaces the first existing base tag; for example, with "<head><base
                // href=\"/\"><title>" the text before "<base" is kept, the new tag pointing at
                // ModuleUrlBasePath plus "/" is written, and copying resumes at "<title>".
                var baseindex = content.IndexOf("<base", StringComparison.OrdinalIgnoreCase);
                if (baseindex != -1)
                {
                    var end = content.IndexOf(">", baseindex, StringComparison.OrdinalIgnoreCase);
                    sb.Append(content, 0, baseindex);
                    AppendBaseTag();
                    sb.Append(content, end + 1, content.Length - end - 1);
                }
                else
                {
                    var header = content.IndexOf("<head", StringComparison.OrdinalIgnoreCase);
                    if (header != -1)
                    {
                        var end = content.IndexOf(">", header, StringComparison.OrdinalIgnoreCase);
                        if (end != -1)
                        {
                            // Without a base tag, a new one is put right after the opening head
                            // tag; if neither tag is found, the page is sent unchanged.
                            sb.Append(content, 0, end + 1);
                            AppendBaseTag();
                            // Copies the rest of the page, starting right after the head tag's
                            // '>', so no character of the page is dropped.
                            sb.Append(content, end + 1, content.Length - end - 1);
                        }
                    }
                }
                // The builder stays empty only when nothing was rewritten.
                if (sb.Length == 0)
                {
                    sb.Append(content);
                }
                // The page is written as UTF-8, and the write is cancelled if the client aborts
                // the request.
                await response.WriteAsync(sb.ToString(), Encoding.UTF8, context.HttpContext.RequestAborted);
            }
        }

        public static void InitializeModule(IModuleInitialization init)
        {
            var microUi = new MicroUi();
            // The logger is resolved from ApplicationServices inside the callback, so logging
            // happens when the host runs the callback, not during InitializeModule itself.
            init.ConfigureServices((c) =>
            {
                var logger = c.ApplicationServices.GetRequiredService<ILogger<ApiRemotePluginManagementModule>>();
                logger.LogInformation("MicroUi module {name} added", microUi.Name);
            });
            // The same MicroUi instance whose name was logged is the one registered here.
            InitializeModuleBase<ApiRemotePluginManagementModule>(init, microUi);
        }
    }
}
