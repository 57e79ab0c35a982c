/*
 * Registers a module that offers an API, made of one controller and one OpenAPI document read from
 * an embedded resource, and no static UI. InitializeModule builds the module description, logs its
 * name from inside the service-configuration callback, and hands the same description to the base
 * initialization. Index requests are served by a dynamic handler. It reads the first index file
 * that exists in the request's static file provider, puts a base tag pointing at the module's URL
 * path into the head, and writes the page as UTF-8 HTML.
 */
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
namespace Alvezo.Apis.MetadataInfo
{
  public class ApiMetadataInfoModule : MicroUiModuleBase
  {
    /// <summary>
    /// This method is called when module is being loaded.
    /// </summary>
    public static void InitializeModule(IModuleInitialization init)
    {
      // One instance is shared by the logging callback and the base initialization, so the logged
      // name matches the registered module.
      var microUi = new MicroUi();

      init.ConfigureServices(c =>
      {
        // The logger is resolved inside the callback, from the services the callback receives, and
        // not when InitializeModule runs.
        var logger = c.ApplicationServices.GetRequiredService<ILogger<ApiMetadataInfoModule>>();
        logger.LogInformation("MicroUi module {name} added", microUi.Name);
      });

      InitializeModuleBase<ApiMetadataInfoModule>(init, microUi);
    }

    /// <summary>
    /// Implements <see cref="IMicroUi"/> for this module.
    /// </summary>
    private class MicroUi : IMicroUi
    {
      // IMicroUi implementation

      public string Name => "metadata-info";

      /// <inheritdoc />
      public bool ProvidesApi => true;
      /// <inheritdoc />
      public bool ProvidesUi => false;

      /// <inheritdoc />
      public IFileProvider? StaticFilesProvider => null;
      /// <inheritdoc />
      public IEnumerable<string> IndexFiles => new[] { "index.html", "index.htm" };

      /// <inheritdoc />
      public IEnumerable<Type> ApiControllers => _apiControllers;
      /// <summary>
      /// These controller types make up this module's API.
      /// </summary>
      private readonly Type[] _apiControllers = { typeof(ExtensionsController) };

      /// <inheritdoc />
      public IEnumerable<Type> RequiredHostServices => _requiredHostServices;
      /// <summary>
      /// This service type is listed as one the host has to provide.
      /// </summary>
      private readonly Type[] _requiredHostServices = { typeof(IExtensionsController) };

      /// <inheritdoc />
      public IEnumerable<OpenApiDocumentAccessor> OpenApiDocumentAccessors => _openApiDocumentAccessors;

      /// <inheritdoc />
      public Func<RequestContext, Task>? DynamicIndexRequestHandler => HandleIndexRequest;

      /// <summary>
      /// The document text is loaded from the assembly's resources each time the accessor function
      /// is called.
      /// </summary>
      private readonly OpenApiDocumentAccessor[] _openApiDocumentAccessors = new[] {
        new OpenApiDocumentAccessor("metadata-info.yml", "metadata-info.yml", () => {
          const string documentResource_metadata = "documents.api.metadata-info.yml";
          var stream = typeof(MicroUi).Assembly.GetManifestResourceStream(documentResource_metadata);
          // A missing resource gives an empty document instead of an exception.
          if (stream == null) { return string.Empty; }
          using var reader = new StreamReader(stream);
          return reader.ReadToEnd(); })
        };

      /// <summary>
      /// Handles index request.
      /// </summary>
      private async Task HandleIndexRequest(RequestContext context)
      {
        var response = context.HttpContext.Response;

        IFileInfo? indexFile = null;
        // Names are tried in IndexFiles order, so index.html wins over index.htm when both exist.
        foreach (var indexFileName in IndexFiles)
        {
          indexFile = context.StaticFilesProvider.GetFileInfo(indexFileName);
          if (indexFile.Exists) { break; }
        }
        // indexFile stays null only when IndexFiles yields no names.
        if (indexFile == null || !indexFile.Exists)
        {
          response.StatusCode = StatusCodes.Status404NotFound;
          return;
        }

        response.ContentType = "text/html";
        response.StatusCode = StatusCodes.Status200OK;

        using var reader = new StreamReader(indexFile.CreateReadStream());
        string filecontent = await reader.ReadToEndAsync();

        // The 50 extra characters leave room for the injected base tag.
        StringBuilder sb = new StringBuilder(filecontent.Length + 50);

        // <base>
        var headBaseTagIndex = filecontent.IndexOf("<base", StringComparison.OrdinalIgnoreCase);
        // An existing base tag is cut out up to its first '>' and replaced with one pointing at
        // the module path.
        if (headBaseTagIndex != -1)
        {
          var headEndTagIndex = filecontent.IndexOf(">", headBaseTagIndex, StringComparison.OrdinalIgnoreCase);
          sb.Append(filecontent, 0, headBaseTagIndex);
          appendHeaderElements();
          sb.Append(filecontent, headEndTagIndex + 1, filecontent.Length - headEndTagIndex - 1);
        }
        else
        {
          // With no base tag, the new one goes right after the head tag's '>', and the rest of the
          // page follows from the next character.
          var headTagIndex = filecontent.IndexOf("<head", StringComparison.OrdinalIgnoreCase);
          if (headTagIndex != -1)
          {
            var headEndTagIndex = filecontent.IndexOf(">", headTagIndex, StringComparison.OrdinalIgnoreCase);
            // Without a closing '>' on head, the page is sent unchanged.
            if (headEndTagIndex != -1)
            {
              sb.Append(filecontent, 0, headEndTagIndex + 1);
              appendHeaderElements();
              sb.Append(filecontent, headEndTagIndex + 1, filecontent.Length - headEndTagIndex - 1);
            }
          }
        }
        // An empty builder means no base tag and no usable head tag were found, so the page is
        // sent unchanged.
        if (sb.Length == 0)
        {
          sb.Append(filecontent);
        }

        // Passing RequestAborted lets the write stop when the client disconnects.
        await response.WriteAsync(sb.ToString(), Encoding.UTF8, context.HttpContext.RequestAborted);

        // The trailing slash makes relative links resolve under the module path. For example, the
        // base path "/modules/metadata-info" gives <base href="/modules/metadata-info/"/> followed
        // by a line break.
        void appendHeaderElements()
        {
          sb.Append("<base href=\"");
          sb.Append(context.ModuleUrlBasePath);
          sb.AppendLine("/\"/>");
        }
      }
    }
  }
}
