using System;
using System.Collections.Generic;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Sdk;

/// <summary>
/// Context info for your module factory. Gives you your module Id and required resolved submodules.
/// </summary>
/// <param name="ModuleId">Your module id</param>
/// <param name="SubModules">List of sub modules required</param>
public record ModuleCreateContext(Guid ModuleId, IReadOnlyList<IBaseModule> SubModules);
