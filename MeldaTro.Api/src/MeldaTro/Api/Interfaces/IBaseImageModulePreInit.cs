using System;
using Google.Protobuf;
using PluginLoader;
using PluginLoader.Enums;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// This interface is used to group all primitive properties of the interface into <see cref="ImagaModulePreInitInterfaceArgs"/>
/// which type can then be used for conveniently put data in the dependency injection container.
/// </summary>
public interface IBaseModulePreInit
{
    /// <summary>The Module Id</summary>
    Guid ModuleId { get; set; }

    /// <summary>A Handle to the method which also named SendCommand  </summary>
    SendCommandDelegate SendCommandHandler { get; set; }

    /// <summary>A Handle to the method which also named PushCommand  </summary>
    PushCommandDelegate PushCommandHandler { get; set; }

    /// <summary>
    /// Logger scoped to this module.
    /// </summary>
    Microsoft.Extensions.Logging.ILogger Logger { get; set; }

    /// <summary>
    /// The remote plugin that owns this module.
    /// </summary>
    IRemotePlugin Owner { get; set; }
}
