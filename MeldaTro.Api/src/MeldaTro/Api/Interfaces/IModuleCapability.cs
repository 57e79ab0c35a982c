using System;
using System.Collections.Generic;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Represents a capability of a module in a plugin. One specific module is providing multiple capabilities. This
/// means a module can support multiple interface types. The metadata module for instance can be created from an
/// image or io module. The image and metadata module then are linked togethr.
///
/// The module io module interface needing no additional parameters. The image module is different because it needs a
/// separate streaming capability (see IImageStreamProvider) with the method PushImage: the implementation to communicate with
/// the device has nothing to do with the implementation of streaming.
/// </summary>
public interface IModuleCapability
{
    /// <summary>
    /// The module interface type this capability provides.
    /// </summary>
    Type ModuleInterface { get; }
    /// <summary>
    /// Creates a module for the given id together with its sub-module ids.
    /// </summary>
    IBaseModule CreateInstance(Guid moduleId, IEnumerable<Guid> subModules);
    /// <summary>
    /// Prepares the capability before instances are created.
    /// </summary>
    void Initialize();
}
