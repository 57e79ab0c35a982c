using PluginLoader;
using PluginLoader.Modules;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Interface for the IOModule.
/// </summary>
public interface IIOModule : IBaseModule
{
    /// <summary>
    /// Set a digital output on the remote device. This also might be an implmentation for intercom devices to unlock a door.
    /// </summary>
    /// <param name="param">param: holds an output id, which must be unique within the same device</param>
    /// <returns>PluginCommandReturnValue receive success</returns>
    PluginCommandReturnValue SetDigitalOutput(OnSetDigitalOutputParams param);

    /// <summary>
    /// Returns the current input states of the remote device
    /// </summary>
    /// <param name="param">param</param>
    /// <returns>input states</returns>
    PluginCommandReturnValue GetInputState(OnGetInputStateParams param);

    /// <summary>
    /// Returns the current output states of the remote device
    /// </summary>
    /// <param name="param">param</param>
    /// <returns>output states</returns>
    PluginCommandReturnValue GetOutputState(OnGetOutputStateParams param);
}
