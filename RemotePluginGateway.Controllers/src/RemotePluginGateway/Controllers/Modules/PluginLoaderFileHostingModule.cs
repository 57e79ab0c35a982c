/*
 * Serves files from connected plugin loaders over HTTP. The module binds
 * PluginLoaderFileHostingOptions from its configuration section and maps a GET endpoint. Each
 * request looks up the loader client by id, asks it for the file with a GetPublicFileParams
 * command and writes the returned bytes back. The response content type is guessed from the
 * extension of the requested path.
 */
using System.Threading.Channels;
using RemotePluginGateway.API.Interfaces;
using MeldaTro.Api.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.StaticFiles;
using Alvezo.GHub.Sdk;
using Alvezo.GHub.Sdk.Extensions;
using Alvezo.GHub.Sdk.Filters;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules;
using Alvezo.Shared.Modules.ModuleConfigurations;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace RemotePluginGateway.Controllers.Modules;

#nullable enable

public class PluginLoaderFileHostingOptions
{
    public const string SectionName = "PluginLoaderFileHosting";

    public TimeSpan MaxFileRequestTime { get; set; } = TimeSpan.FromSeconds(60);
}

public class PluginLoaderFileHostingModule : IMainBase
{
    /// <summary>
    /// Shared static lookup from file extension to MIME type; for example, a path ending in .png
    /// maps to image/png.
    /// </summary>
    static readonly IContentTypeProvider _contentTypeProvider = new FileExtensionContentTypeProvider();

    public static void InitializeModule(IModuleInitialization init)
    {
        init.RegisterServices(r =>
        {
            r.Services.Configure<PluginLoaderFileHostingOptions>(r.Configuration.GetSection(PluginLoaderFileHostingOptions.SectionName));
        });

        init.ConfigureServices(c =>
        {
            c.RequestPipeline.InsertEndpoint(endpoints =>
            {
                // The catch-all {*path} segment lets the requested path contain slashes, and it is
                // passed on unchanged to the plugin loader.
                endpoints.MapGet("/plugin-loader/{plugin-loader-id}/files/{*path}", HostPluginLoaderFiles);
            });
        });
    }

    static async Task HostPluginLoaderFiles(HttpContext context, [FromRoute(Name = "plugin-loader-id")] Guid pluginLoaderId, [FromRoute(Name = "path")] string path,
        [FromServices] IPluginLoaderClientManager mgr, [FromServices] IOptions<PluginLoaderFileHostingOptions> optionsAccessor)
    {
        var options = optionsAccessor.Value;

        var response = context.Response;

        // Returns 503 when no client is registered for the id, for example when a loader is not
        // connected.
        if (!mgr.TryGetPluginLoaderClient(pluginLoaderId, out var client))
        {
            response.StatusCode = 503;
            return;
        }

        // The HTTP request's abort token is handed to the command, so the call can end when the
        // client disconnects.
        var resp = await client.SendCommandAsync(new PluginLoader.PluginCommandWrapper
        {
            ClientId = pluginLoaderId,
            Instance = Guid.Empty,
            PublicFileParams = new PluginLoader.GetPublicFileParams
            {
                Path = path
            }
        }, context.RequestAborted);

        var publicFileResp = resp.ReturnValueGetPublicFileResult;

        // Any non-success status or a missing file result becomes a 404 with no body.
        if (resp.Status != PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Success || publicFileResp == null)
        {
            response.StatusCode = 404;
            return;
        }

        response.StatusCode = 200; // normally 200 would be set automatically when writing the first bytes, but then we already hit ResponseStarted == true, so the content type cannot be set anymore
        response.ContentType = _contentTypeProvider.TryGetContentType(path, out var contentType) ? contentType : System.Net.Mime.MediaTypeNames.Application.Octet;

        // The whole file content arrives in one command result and is written in a single call.
        await response.BodyWriter.WriteAsync(publicFileResp.Contents.Memory, context.RequestAborted);
    }
}
