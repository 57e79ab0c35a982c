/*
 * Wires an IMicroUi module into the host in three phases through the module initialization API:
 * service registration, request pipeline configuration and application validation. Registration
 * binds the per-module options, adds the module's controllers as an MVC application part and
 * registers its OpenAPI documents with Swagger UI. Pipeline configuration combines the global and
 * per-module options into a ConfigureContext. Depending on ProvidesApi and ProvidesUi, it then
 * maps controller routes and document endpoints, or the index file and static files. Validation
 * reports each required host service that has no registration.
 */
namespace Alvezo.Shared.Modules.MicroUi
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.Json;
    using System.Threading.Tasks;

    using Alvezo.Shared.Modules.Enumerations;
    using Alvezo.Shared.Modules.Interfaces;
    using Alvezo.Shared.Modules.MicroUi.Mvc;
    using Alvezo.Shared.Modules.MicroUi.ValidationMessages;

    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Abstractions;
    using Microsoft.AspNetCore.Mvc.Routing;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.AspNetCore.StaticFiles;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.FileProviders;
    using Microsoft.Extensions.Options;

    using Swashbuckle.AspNetCore.SwaggerUI;

    /// <summary>
    /// Module providing services runnning the service app.
    /// </summary>
    public abstract class MicroUiModuleBase : IMainBase
    {
        /// <summary>
        /// The fallbacks apply only when the matching global option is null; an empty global value
        /// is used as it is.
        /// </summary>
        private const string FallbackRequestBasePath = "/module";
        private const string FallbackApiBasePath = "/api";
        /// <summary>
        /// Documents are served at /api-documents/{module name}/{file name}, and the same URL is
        /// given to Swagger UI.
        /// </summary>
        private const string OpenApiDocumentsBasePath = "/api-documents";
        /// <summary>
        /// Shared lookup from file extension to MIME type, used when sending index files.
        /// </summary>
        private static readonly IContentTypeProvider ContentTypeProvider = new FileExtensionContentTypeProvider();

        /// <summary>
        /// T only gives each module its own MicroUiModuleOptions&lt;T&gt; type, so the options of
        /// different modules stay separate in the container.
        /// </summary>
        protected static void InitializeModuleBase<T>(IModuleInitialization init, IMicroUi module)
            where T : IMainBase
        {
            // The accessors are materialized once, so registration and configuration see the same
            // array.
            var apiDocuments = module.OpenApiDocumentAccessors.ToArray();

            init.RegisterServices(r =>
            {
                // For a module named shop this binds the section MicroUiModules:shop;
                // ValidateOnStart runs options validation at host startup.
                r.Services.AddOptions<MicroUiModuleOptions<T>>()
                    .Bind(r.Configuration.GetSection(MicroUiModuleGlobalOptions.SectionName).GetSection(module.Name))
                    .ValidateOnStart();

                if (module.ApiControllers.Any())
                {
                    // Each module that has controllers adds its own application part, which is how
                    // MVC discovers those controller types.
                    var mvcBuilder = r.Services.AddMvc();
                    mvcBuilder.PartManager.ApplicationParts.Add(new MicroUiModuleApplicationPart(module));
                }

                if (apiDocuments.Any())
                {
                    // Configure adds a callback each time it is called, so the documents of
                    // several modules accumulate in the same SwaggerUIOptions.
                    r.Services.Configure<SwaggerUIOptions>(o =>
                    {
                        foreach (OpenApiDocumentAccessor documentAccessor in apiDocuments)
                        {
                            o.SwaggerEndpoint(FormatOpenApiDocumentUrl(module.Name, documentAccessor.FileName), documentAccessor.Title);
                        }
                    });
                }
            });

            init.ConfigureServices(c =>
            {
                // The options are read from the built application services, which is why this
                // happens in the configure phase and not during registration.
                var serverOptions = c.ApplicationServices.GetRequiredService<IOptions<MicroUiModuleGlobalOptions>>()!.Value;
                var moduleOptions = c.ApplicationServices.GetRequiredService<IOptions<MicroUiModuleOptions<T>>>()!.Value;

                var context = new ConfigureContext<T>(module, apiDocuments, serverOptions, moduleOptions);

                if (module.ProvidesApi)
                {
                    ConfigureServeApi(c, context);
                }

                if (module.ProvidesUi)
                {
                    ConfigureServeUi(c, context);
                }
            });

            init.ValidateApplication(v =>
            {
                // The match is exact ServiceType equality, so a required IFoo<Bar> is reported
                // missing when only the open IFoo<> is registered. Each missing type yields one
                // message.
                foreach (var missingService in module.RequiredHostServices.Where(e => !v.Services.Any(d => d.ServiceType == e)))
                {
                    v.AddMessage(new MicroUiMissingHostService(missingService));
                }
            });
        }

        private static void ConfigureServeUi<T>(IServiceConfiguration c, ConfigureContext<T> context)
        {
            // The module option wins if it is non-empty. Otherwise the path is {global
            // wwwroot}/mui/{module name}, and "./" is used when the global value is null; for
            // example, wwwroot and shop give wwwroot/mui/shop.
            string effectiveWwwRootDirPath = string.IsNullOrEmpty(context.Options.WwwRootDirPath)
                ? Path.Combine(context.DefaultGlobalOptions.WwwRootDirPath ?? "./", "mui", context.Module.Name)
                : context.Options.WwwRootDirPath;
            
            // Either force flag discards the module's own provider, which makes the physical
            // directory mandatory.
            IFileProvider? staticFileProvider = context.Options.ForcePhysicalStaticFiles || context.DefaultGlobalOptions.ForcePhysicalStaticFiles
                ? null
                : context.Module.StaticFilesProvider;

            if (staticFileProvider == null)
            {
                // With no provider and no directory, configuration throws instead of silently
                // serving nothing.
                if (Directory.Exists(effectiveWwwRootDirPath)) staticFileProvider = new PhysicalFileProvider(effectiveWwwRootDirPath);
                else throw new DirectoryNotFoundException($"The wwwroot directory for ui module {context.Module.Name} was not found: {effectiveWwwRootDirPath}");
            }

            // The module option wins if it is non-empty. Otherwise the path is {global assets
            // path}/{module name}, so default global options give /app/shop, and /module is
            // substituted only for a null global path.
            PathString moduleBasePath = string.IsNullOrEmpty(context.Options.UiAssetsBasePath)
                ? $"{context.DefaultGlobalOptions.UiAssetsBasePath ?? FallbackRequestBasePath}/{context.Module.Name}"
                : context.Options.UiAssetsBasePath;

            c.RequestPipeline.Insert(PipelinePriority.AfterServeStaticFile.Before(200), app =>
            {
                app.UseEndpoints(endpoints =>
                {
                    // One handler serves the base path and every extra template from
                    // IndexHostingRouteTemplates.
                    var handler = ServeAppIndexFile(context.Module, staticFileProvider, moduleBasePath);
                    endpoints.MapGet(moduleBasePath, handler);
                    foreach (string routingTemplate in context.Options.IndexHostingRouteTemplates)
                    {
                        endpoints.MapGet(routingTemplate, handler);
                    }
                });
                // Static files are served under the same base path as the index endpoints, and the
                // endpoints are registered first within this branch.
                app.UseStaticFiles(new StaticFileOptions { FileProvider = staticFileProvider, RequestPath = moduleBasePath });
            });
        }

        private static void ConfigureServeApi<T>(IServiceConfiguration c, ConfigureContext<T> context)
        {
            // The module value wins if it is non-empty, then the global value, and /api is used
            // only when the global value is null.
            string apiBasePath = string.IsNullOrEmpty(context.Options.ApiBasePath)
                ? context.DefaultGlobalOptions.ApiBasePath ?? FallbackApiBasePath
                : context.Options.ApiBasePath;

            if (context.Module.ApiControllers.Any())
            {
                // The controllers get their own branch for apiBasePath with its own UseRouting.
                // The same apiBasePath is advertised as the server URL in the served OpenAPI
                // documents.
                c.RequestPipeline.MapArea(PipelinePriority.ControllerApi, apiBasePath, apiPipeline =>
                {
                    apiPipeline.UseRouting();
                    apiPipeline.InsertEndpoint(endpoints =>
                    {
                        foreach (Type controller in context.Module.ApiControllers)
                        {
                            MapController(endpoints, controller);
                        }
                    });

                });
            }

            if (context.ApiDocuments.Any())
            {
                // The document endpoints go on the main pipeline rather than the API branch, so
                // they are mapped even when the module has no controllers.
                c.RequestPipeline.InsertEndpoint(endpoints =>
                {
                    foreach (OpenApiDocumentAccessor documentAccessor in context.ApiDocuments)
                    {
                        endpoints.Map(FormatOpenApiDocumentUrl(context.Module.Name, documentAccessor.FileName), ServeOpenApiDocument(documentAccessor, apiBasePath));
                    }
                });
            }
        }

        /// <summary>
        /// The returned delegate rereads the document on every call and appends a servers entry
        /// pointing at apiBasePath. For a name ending in json, the last character is dropped and
        /// the servers property plus a closing brace are appended. The content must therefore end
        /// exactly with its closing brace: {"openapi":"3.0.1"} becomes
        /// {"openapi":"3.0.1","servers": [{"url":"/api","description":"Current Server"}]}. Any
        /// other name is treated as YAML and gets a top-level servers block.
        /// </summary>
        public static Func<string> ServeOpenApiDocument(OpenApiDocumentAccessor accessor, string apiBasePath) => new(() =>
        {
            StringBuilder builder = new StringBuilder(accessor.ContentReader());
            if (accessor.FileName.EndsWith("json"))
            {
                builder.Remove(builder.Length - 1, 1);
                builder.Append(",\"servers\": ");
                builder.AppendLine(JsonSerializer.Serialize(new[] { new { url = apiBasePath, description = "Current Server" } }));
                builder.AppendLine("}");
            }
            else
            {
                builder.AppendLine();
                builder.AppendLine("servers:");
                builder.Append("  - url: ");
                builder.AppendLine(apiBasePath);
                builder.Append("    description: ");
                builder.AppendLine("Current Server");
            }
            return builder.ToString();
        });

        private static string FormatOpenApiDocumentUrl(string moduleName, string documentFileName) => $"{OpenApiDocumentsBasePath}/{moduleName}/{documentFileName}";

        /// <summary>
        /// The choice is made once, at mapping time. A dynamic handler receives every index request
        /// together with the base path and the file provider.
        /// </summary>
        private static RequestDelegate ServeAppIndexFile(IMicroUi module, IFileProvider fileProvider, PathString moduleUrlBasePath)
        {
            if (module.DynamicIndexRequestHandler is { } handler)
            {
                return context => handler(new RequestContext(context, moduleUrlBasePath, fileProvider));
            }
            else
            {
                return context =>
                {
                    // The first file in IndexFiles order that exists is used. For example, with
                    // [index.html, index.htm] and only index.htm present, index.htm is sent; if
                    // none exists the response is a 404.
                    IFileInfo file = module.IndexFiles
                        .Select(fileProvider.GetFileInfo)
                        .FirstOrDefault(e => e.Exists);

                    if (file is null)
                    {
                        context.Response.StatusCode = StatusCodes.Status404NotFound;
                        return Task.CompletedTask;
                    }

                    // An unknown extension leaves ContentType unset and the file is still sent.
                    if (ContentTypeProvider.TryGetContentType(file.Name, out string? contentType))
                    {
                        context.Response.ContentType = contentType;
                    }

                    return context.Response.SendFileAsync(file, context.RequestAborted);
                };
            }
        }

        private static void MapController(IEndpointRouteBuilder endpoints, Type controller)
        {
            // Only public instance methods declared on the controller itself become endpoints.
            // Property accessors, other special-name methods and [NonAction] methods are excluded.
            foreach (MethodInfo methodInfo in controller.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(e => !e.IsSpecialName && e.GetCustomAttribute<NonActionAttribute>() is null))
            {
                // Methods without a route attribute are skipped, and the last
                // IRouteTemplateProvider attribute wins when there are several.
                var endpointRouteAttribute = methodInfo.GetCustomAttributes().OfType<IRouteTemplateProvider>().LastOrDefault();
                if (endpointRouteAttribute is null)
                {
                    continue;
                }

                string template = endpointRouteAttribute.Template;
                string? name = endpointRouteAttribute.Name;

                // The default template is the controller name with "Controller" removed, then the
                // method name, so OrdersController.List gives Orders/List. The default name is
                // ApiController:{full type name}:{method}.
                if (string.IsNullOrWhiteSpace(template)) template = controller.Name.Replace("Controller", "") + "/" + methodInfo.Name;
                if (string.IsNullOrWhiteSpace(name)) name = "ApiController:" + controller.FullName + ":" + methodInfo.Name;
                    
                // The controller Type and the MethodInfo travel as route defaults under the keys
                // controller and value.
                endpoints.MapControllerRoute(name, template, new { controller, value = methodInfo });
            }
        }

        /// <summary>
        /// Holds the resolved inputs read by ConfigureServeApi and ConfigureServeUi: the global
        /// options and this module's own options.
        /// </summary>
        private record ConfigureContext<T>(
            IMicroUi Module,
            OpenApiDocumentAccessor[] ApiDocuments,
            MicroUiModuleGlobalOptions DefaultGlobalOptions,
            MicroUiModuleOptions<T> Options);
    }
}
