using MeldaTro.Api.Interfaces;

namespace MeldaTro.Sdk;

/// <summary>
/// Creates a module from the given module creation context.
/// </summary>
public delegate IBaseModule ModuleFactoryDelegate(ModuleCreateContext ctx);
