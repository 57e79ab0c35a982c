/*
 * Bundles the current HTTP context, the module's base URL path and a static-file provider.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;

namespace Alvezo.Shared.Modules.MicroUi;

public record RequestContext(
	HttpContext HttpContext,
	PathString ModuleUrlBasePath,
	IFileProvider StaticFilesProvider);
