using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Alvezo.UiNuget.Feature.Modules
{
    /// <summary>
    /// Variant that serves the UI from a sub-folder of wwwroot.
    /// </summary>
    public class FeatureUiNugetBasePath : FeatureUiNuget
    {
        public static void InitializeModule(IModuleInitialization init, string basePath)
        {
            InitializeModuleWithPath(init, basePath);
        }
    }

    /// <summary>
    /// This module provides a UI base implementation to work with. 
    /// For angular it must load the webpack content which packages the 
    /// ui module. Since we cannot execute the ui build process from
    /// nuget content yet, we provide it as a "prepared" dll (with all
    /// the content in the wwwroot directory.
    /// </summary>
    public class FeatureUiNuget : IMainEntry
    {
        public Task MainAsync(CancellationToken token = default) => Task.CompletedTask;

        /// <summary>
        /// Serves the UI from the wwwroot root.
        /// </summary>
        public static void InitializeModule(IModuleInitialization init)
        {
            InitializeModuleWithPath(init, string.Empty);
        }

        public static void InitializeModuleWithPath(IModuleInitialization init, string basePath)
        {
            init.ConfigureServices(s => { PrepareAngularRouting(s.RequestPipeline, basePath); });
        }

        /// <summary>
        /// Prepares UI routing for Angular based webpages using the given base path
        /// to build the necessary subpath relative to the assembly location.
        /// </summary>
        /// <param name="pipeline">A request pipeline used to initialize the webpage routing</param>
        /// <param name="basePath">The path, where Angular webpack content has been deployed</param>
        static void PrepareAngularRouting(IRequestPipelineBuilder pipeline, string basePath)
        {
            // AppContext.BaseDirectory is tried first; the assembly location serves only as a
            // second source when it is empty.
            string execPath = AppContext.BaseDirectory;
            if (string.IsNullOrEmpty(execPath))
            {
                Trace.WriteLine("UI module - failed to query executing directory for angular routing - using assembly location now");
                execPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location);
                Trace.WriteLine($"Assembly.Location = {execPath}");
            }

            if (!string.IsNullOrEmpty(execPath))
            {
                /* Angular module content will be provided in assembly's absolute path */
                StaticFileOptions angularOptions;

	            // Leading separators are stripped because Path.Combine discards every earlier
	            // segment when a later one is rooted, so "/admin" would otherwise resolve outside
	            // wwwroot.
	            string relPath = basePath.TrimStart([Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar]);
	            // An empty base path serves wwwroot itself; otherwise the sub-path is appended
	            // below it.
	            string path = string.IsNullOrEmpty(basePath) ? Path.Combine(execPath, "wwwroot") : Path.Combine(execPath, "wwwroot", relPath);

	            // A missing folder is reported on trace and stderr and no pipeline stage is added,
	            // so the host still starts without the UI.
	            if (!Directory.Exists(path))
	            {
		            Trace.WriteLine("UI module - static files directory not found: " + path);
		            Console.Error.WriteLine("Static files directory not found: " + path);
		            return;
	            }

                angularOptions = new StaticFileOptions 
                { 
                    FileProvider = new PhysicalFileProvider(path)
                };

                // Registered before the web API stage so static files are served ahead of it; the
                // fallback only answers requests that no other endpoint claims.
                pipeline.Insert(PipelinePriority.BEFORE_WEB_API,
                    app =>
                    {
                        app.UseStaticFiles(angularOptions);

                        /* Enable routing and default Angular static content */
                        app.UseEndpoints(endpoints =>
                        {
                            // Any request that matches no file or endpoint gets index.html, so
                            // deep links handled by the client-side router still load the start
                            // page.
                            endpoints.MapFallbackToFile("/index.html", angularOptions);
                        });
                    });
            }
            else
            {
                Console.Error.WriteLine("Failed to query executing directory for angular routing");
            }
        }
    }
}
