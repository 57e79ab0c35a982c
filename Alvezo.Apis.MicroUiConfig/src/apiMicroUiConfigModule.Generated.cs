using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

#nullable enable
#pragma warning disable 612 // Type or member is obsolete
#pragma warning disable 1573 // Missing XML comment for parameter
#region Document api.micro-ui-config.yml
namespace Alvezo.Apis.MicroUiConfig
{
    using System = global::System;

    /// <summary>Result for operation 'GetConfig'.</summary>
    public class GetConfigResult : Microsoft.AspNetCore.Mvc.IActionResult
    {
        private readonly Microsoft.AspNetCore.Mvc.IActionResult _result;
        private readonly ResultType _type;

        /// <summary>The actual ASP.NET result.</summary>
        public Microsoft.AspNetCore.Mvc.IActionResult ActualResult => _result;

        /// <summary>The type of this instance.</summary>
        public ResultType Type => _type;

        /// <summary>True if this instance is not a problem.</summary>
        public bool IsSuccess => (int) _type > 0;

        /// <summary>Creates a new instance.</summary>
        /// <param name="result">The ASP.NET result.</param>
        public GetConfigResult(Microsoft.AspNetCore.Mvc.IActionResult result)
            : this(result, ResultType.Special)
        {
        }

        private GetConfigResult(Microsoft.AspNetCore.Mvc.IActionResult result, ResultType type)
        {
            _result = result;
            _type = type;
        }

        /// <summary>Value for "List&lt;PluginProviderConfig&gt;" with status code '200'.</summary>
        /// <param name="result">The value.</param>
        /// <returns>The actual ASP.NET result.</returns>
        public static implicit operator GetConfigResult(System.Collections.Generic.List<PluginProviderConfig> result) => 
            new GetConfigResult(new Microsoft.AspNetCore.Mvc.ObjectResult(result){ StatusCode = 200 }, ResultType.MuiConfig);
        
        /// <summary>Value for "List&lt;PluginProviderConfig&gt;" with status code '200'.</summary>
        /// <param name="result">The value.</param>
        /// <returns>The actual ASP.NET result.</returns>
        public static GetConfigResult MuiConfig(System.Collections.Generic.List<PluginProviderConfig> result) => 
            new GetConfigResult(new Microsoft.AspNetCore.Mvc.ObjectResult(result){ StatusCode = 200 }, ResultType.MuiConfig);
        
        /// <summary>Custom Problem.</summary>
        /// <param name="result">The ASP.NET result.</param>
        public static implicit operator GetConfigResult(Microsoft.AspNetCore.Mvc.ActionResult result) => 
            new GetConfigResult(result);

        /// <summary>Executes the result.</summary>
        public Task ExecuteResultAsync(Microsoft.AspNetCore.Mvc.ActionContext context) => 
            _result.ExecuteResultAsync(context);

        /// <summary>Result types.</summary>
        public enum ResultType
        {
            /// <summary>Unknown result.</summary>
            Special,

            /// <summary>Value for "List&lt;PluginProviderConfig&gt;" with status code '200'.</summary>
            MuiConfig,
        }
    }
}

#pragma warning restore 612
#pragma warning restore 1573
#endregion

#nullable enable
#pragma warning disable 612 // Type or member is obsolete
#pragma warning disable 1573 // Missing XML comment for parameter
#region Document api.micro-ui-config.yml
namespace Alvezo.Apis.MicroUiConfig
{
    using System = global::System;

    /// <summary>
    /// Microservice to provide base configuration for Micro UIs.
    /// </summary>
    public class ApiMicroUiConfigModule : Alvezo.Shared.Modules.MicroUi.MicroUiModuleBase
    {
        /// <summary>Called from AddModule in Program.cs.</summary>
        public static void InitializeModule(Alvezo.Shared.Modules.Interfaces.IModuleInitialization init)
        {
            var microUi = new MicroUi();
            init.ConfigureServices(c => 
            {
                var logger = c.AppBuilder.ApplicationServices.GetRequiredService<Microsoft.Extensions.Logging.ILogger<ApiMicroUiConfigModule>>();
                logger.LogInformation("MicroUi module {name} added", microUi.Name);
            });
            InitializeModuleBase<ApiMicroUiConfigModule>(init, microUi);
        }

        private class MicroUi : Alvezo.Shared.Modules.MicroUi.IMicroUi
        {
            private readonly Type[] _apiControllers = 
            {
                typeof(MuiController)
            };
            private readonly Type[] _requiredHostServices = 
            {
                typeof(IMuiController)
            };
            private readonly Alvezo.Shared.Modules.MicroUi.OpenApiDocumentAccessor[] _openApiDocumentAccessors = 
            {
                new Alvezo.Shared.Modules.MicroUi.OpenApiDocumentAccessor("micro-ui-config.yml", "micro-ui-config.yml", () =>
                { 
                    var res = typeof(MicroUi).Assembly.GetManifestResourceStream("documents.api.micro-ui-config.yml");
                    if (res == null)
                        return string.Empty;
                    using StreamReader sr = new StreamReader(res);
                    return sr.ReadToEnd();
                })
             };
            
            public string Name => "micro-ui-config";
            
            public bool ProvidesApi => true;
            
            public bool ProvidesUi => false;
            
            public Microsoft.Extensions.FileProviders.IFileProvider StaticFilesProvider => null;
            
            public IEnumerable<string> IndexFiles => new string[] { "index.html", "index.htm" };
            
            public IEnumerable<Type> ApiControllers => _apiControllers;
            
            public IEnumerable<Type> RequiredHostServices => _requiredHostServices;
            
            public IEnumerable<Alvezo.Shared.Modules.MicroUi.OpenApiDocumentAccessor> OpenApiDocumentAccessors => _openApiDocumentAccessors;

            public Func<Alvezo.Shared.Modules.MicroUi.RequestContext, Task> DynamicIndexRequestHandler => HandleIndexRequest;
            
            private async Task HandleIndexRequest(Alvezo.Shared.Modules.MicroUi.RequestContext context)
            {
                var response = context.HttpContext.Response;
                var htmlFile = (Microsoft.Extensions.FileProviders.IFileInfo)null;
                
                foreach (var indexFileName in IndexFiles)
                {
                    htmlFile = context.StaticFilesProvider.GetFileInfo(indexFileName);
                    if (htmlFile.Exists)
                        break;
                }

                if (htmlFile == null || !htmlFile.Exists)
                {
                    response.StatusCode = (int)System.Net.HttpStatusCode.NotFound;
                    return;
                }
                
                response.ContentType = "text/html";
                response.StatusCode = (int)System.Net.HttpStatusCode.OK;
                
                using var reader = new System.IO.StreamReader(htmlFile.CreateReadStream());
                var html = await reader.ReadToEndAsync();
                var sb = new System.Text.StringBuilder(html.Length + 50);
                var baseStart = html.IndexOf("<base", StringComparison.OrdinalIgnoreCase);
                
                if (baseStart != -1)
                {
                    var baseEnd = html.IndexOf(">", baseStart, StringComparison.OrdinalIgnoreCase);
                    sb.Append(html, 0, baseStart);

                    WriteConfigJs();
                    
                    sb.Append(html, baseEnd + 1, html.Length - baseEnd - 1);
                }
                else
                {
                    var headStart = html.IndexOf("<head", StringComparison.OrdinalIgnoreCase);
                    
                    if (headStart != -1)
                    {
                        var headEnd = html.IndexOf(">", headStart, StringComparison.OrdinalIgnoreCase);

                        if (headEnd != -1)
                        {
                            sb.Append(html, 0, headEnd + 1);
                            
                            WriteConfigJs();
                            
                            sb.Append(html, headEnd + 1, html.Length - headEnd - 1);
                        }
                    }
                }
                if (sb.Length == 0)
                {
                    sb.Append(html);
                }
                
                await response.WriteAsync(sb.ToString(), System.Text.Encoding.UTF8, context.HttpContext.RequestAborted);

                void WriteConfigJs()
                {
                    sb.Append("<base href=\"");
                    sb.Append((string)context.ModuleUrlBasePath);
                    sb.AppendLine("/\"/>");
                }
            }
        }
    }
}

#pragma warning restore 612
#pragma warning restore 1573
#endregion

#nullable enable
#pragma warning disable 612 // Type or member is obsolete
#pragma warning disable 1573 // Missing XML comment for parameter
#region Document api.micro-ui-config.yml
namespace Alvezo.Apis.MicroUiConfig
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public class MuiController : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        private IMuiController _implementation;

        /// <summary>Constructor.</summary>
        public MuiController(IMuiController implementation)
        {
            _implementation = implementation;
        }

        /// <summary>Get micro UI configuration for a client.</summary>
        [Microsoft.AspNetCore.Mvc.HttpGet, Microsoft.AspNetCore.Mvc.Route("mui/config", Name = "getConfig")]
        public System.Threading.Tasks.Task<GetConfigResult> GetConfig(System.Threading.CancellationToken cancellationToken = default)
        {
            return _implementation.GetConfigAsync(cancellationToken);
        }
    }
}

#pragma warning restore 612
#pragma warning restore 1573
#endregion
