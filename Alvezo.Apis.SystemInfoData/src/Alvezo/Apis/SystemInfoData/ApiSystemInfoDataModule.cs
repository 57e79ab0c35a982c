using Alvezo.Apis.SystemInfoData;
using Alvezo.Shared.Modules;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Alvezo.Apis.SystemInfoData;

public class ApiSystemInfoDataModule : MicroUiModuleBase
{
    public static void InitializeModule(IModuleInitialization init)
    {
        // One instance is shared by the logging callback and the base initialization, so the
        // logged name matches the registered module.
        var microUi = new MicroUi();
        init.ConfigureServices(c =>
        {
            // Runs inside ConfigureServices, where the application service provider is available;
            // the logger cannot be resolved earlier.
            var _logger = c.ApplicationServices.GetRequiredService<ILogger<ApiSystemInfoDataModule>>();
            _logger.LogInformation("MicroUi module {name} added", microUi.Name);
        });
        InitializeModuleBase<ApiSystemInfoDataModule>(init, microUi);
    }

    private class MicroUi : IMicroUi
    {
        public string Name => @"system-info-data";

        /// <summary>
        /// module provides a REST api
        /// </summary>
        public bool ProvidesApi => true;

        /// <summary>
        /// module provides a UI
        /// </summary>
        public bool ProvidesUi => false;

        /// <summary>
        /// no static files are served by this module
        /// </summary>
        public IFileProvider StaticFilesProvider => null!;

        /// <inheritdoc/>
        public IEnumerable<string> IndexFiles => new[] { "index.html", "index.htm" };

        /// <summary>
        /// These controllers are activated from DI, so the host must register them and the services
        /// their constructors need.
        /// </summary>
        private readonly Type[] _apiControllers =
            [
            typeof(VersionsController),
        ];

        /// <summary>
        /// API controller classes, they must be in DI so UiModule need to add them to
        /// </summary>
        public IEnumerable<Type> ApiControllers => _apiControllers;

        /// <summary>
        /// VersionsController only forwards calls, so the host must supply IVersionsController or
        /// activation of the controller fails.
        /// </summary>
        private readonly Type[] _requiredHostServices =
            {
            typeof(IVersionsController)
        };

        /// <summary>
        /// Lists types that are needed to be provided by the Host in its DI container (for example Controller implementation)
        /// </summary>
        public IEnumerable<Type> RequiredHostServices => _requiredHostServices;

        private readonly OpenApiDocumentAccessor[] _openApiDocumentAccessors =
            [
            new OpenApiDocumentAccessor(
                "system-info-data.yml",
                "system-info-data.yml",
                () =>
                {
                    var assembly = typeof(MicroUi).Assembly;
                    // Manifest resource names follow the embedded file's folder path joined with
                    // dots; a rename or move changes the name and yields an empty document.
                    var resourceName = @"documents.api.system-info-data.yml";
                    using var stream = assembly.GetManifestResourceStream(resourceName);
                    if (stream is null)
                    {
                        // A missing resource returns an empty document instead of throwing.
                        return string.Empty;
                    }
                    using var reader = new StreamReader(stream);
                    return reader.ReadToEnd();
                })
            ];

        public IEnumerable<OpenApiDocumentAccessor>? OpenApiDocumentAccessors => _openApiDocumentAccessors;

        /// <summary>
        /// Handles "Index" file requests for this module.
        /// Serves one of the <see cref="IndexFiles"/> from the request's static files provider with its base element set to the module's path.
        /// </summary>
        public Func<RequestContext, Task> DynamicIndexRequestHandler => HandleIndexRequest;

        private async Task HandleIndexRequest(RequestContext context)
        {
            var response = context.HttpContext.Response;

            IFileInfo? indexFileInfo = null;
            // Files are tried in IndexFiles order; the first that exists wins, so index.html is
            // preferred over index.htm.
            foreach (var indexFileName in IndexFiles)
            {
                indexFileInfo = context.StaticFilesProvider.GetFileInfo(indexFileName);
                if (indexFileInfo.Exists)
                {
                    break;
                }
            }

            // Also covers an empty IndexFiles list, where no file info is ever fetched.
            if (indexFileInfo is null || !indexFileInfo.Exists)
            {
                // no index file available
                response.StatusCode = 404;
                return;
            }

            response.ContentType = "text/html";
            response.StatusCode = 200;
            using var reader = new StreamReader(indexFileInfo.CreateReadStream());
            string index = await reader.ReadToEndAsync();
            //
            // fix base element in index.html that was set for development
            // it is replaced by the module's url base path
            //
            var sb = new StringBuilder(index.Length + 50);
            int nBaseStart = index.IndexOf(@"<base", StringComparison.OrdinalIgnoreCase);
            if (nBaseStart != -1)
            {
                // Assumes the base tag closes with ">"; if none follows, nBaseEnd is -1 and the
                // whole document is appended after the new base tag.
                int nBaseEnd = index.IndexOf(@">", nBaseStart, StringComparison.OrdinalIgnoreCase);
                sb.Append(index, 0, nBaseStart);
                sb.Append(@"<base href=""");
                sb.Append(context.ModuleUrlBasePath);
                // The trailing slash makes relative links resolve under the module path, e.g.
                // "/mods/x" becomes href "/mods/x/".
                sb.AppendLine(@"/""/>");
                sb.Append(index, nBaseEnd + 1, index.Length - nBaseEnd - 1);
            }
            else
            {
                // no base element, create one after head element start
                int nHeadStart = index.IndexOf(@"<head", StringComparison.OrdinalIgnoreCase);
                int nHeadEnd = nHeadStart != -1 ? index.IndexOf(@">", nHeadStart, StringComparison.OrdinalIgnoreCase) : -1;
                if (nHeadEnd != -1)
                {
                    sb.Append(index, 0, nHeadEnd + 1);
                    sb.Append(@"<base href=""");
                    sb.Append(context.ModuleUrlBasePath);
                    sb.AppendLine(@"/""/>");
                    // The rest of the page follows from the character right after the head tag's ">".
                    sb.Append(index, nHeadEnd + 1, index.Length - nHeadEnd - 1);
                }
                else
                {
                    // Without a head element the page is sent unchanged, with no base tag.
                    sb.Append(index);
                }
            }
            // await response
            await response.WriteAsync(sb.ToString(), Encoding.UTF8, context.HttpContext.RequestAborted);
        }
    }
}
