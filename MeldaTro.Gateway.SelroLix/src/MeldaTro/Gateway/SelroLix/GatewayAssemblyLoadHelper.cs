/*
 * Lets the default load context find dependencies it cannot resolve on its own by loading them
 * from this assembly's directory. RegisterResolver removes the handler before adding it, so
 * repeated calls leave a single subscription. The resolver returns null for culture-specific
 * satellite assemblies and for missing files; other load errors propagate to the caller.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace MeldaTro.Gateway.SelroLix;

internal static class GatewayAssemblyLoadHelper
{
    static readonly string _basePath;
    static GatewayAssemblyLoadHelper()
    {
        _basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
    }

    public static void RegisterResolver()
    {
        AssemblyLoadContext.Default.Resolving -= ResolveAssembly;
        AssemblyLoadContext.Default.Resolving += ResolveAssembly;
    }

    static Assembly? ResolveAssembly(AssemblyLoadContext ctx, AssemblyName asmName)
    {
        if (!string.IsNullOrEmpty(asmName.CultureName))
        {
            // satellite /xx-YY/.dll assemblies ignored
            return null;
        }

        // A request for Foo.Bar looks only for Foo.Bar.dll directly in the base path, not in
        // subfolders.
        var p = Path.Join(_basePath, $"{asmName.Name}.dll");
        Assembly? asm = null;

        try
        {
            asm = ctx.LoadFromAssemblyPath(p);
        }
        catch (FileNotFoundException ex)
        {
            Trace.WriteLine($"Assembly file not found: {ex.FileName}");
        }

        Trace.WriteLine($"Resolving Assembly '{asmName.FullName}' Path: '{p}' Success: '{asm != null}'", nameof(GatewayAssemblyLoadHelper));
        return asm;
    }
}
