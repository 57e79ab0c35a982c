/*
 * Pan-tilt-zoom command surface built on IBaseModule; every method takes its own params message
 * and returns a PluginCommandReturnValue.
 */
using PluginLoader;
using PluginLoader.Modules;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Interface for the PTZModule.
/// </summary>
public interface IPTZModule : IBaseModule
{
    PluginCommandReturnValue OnHttpCommand(OnHTTPCommandParams param);
    PluginCommandReturnValue OnTilt(OnTiltParams param);
    PluginCommandReturnValue OnPan(OnPanParams param);
    PluginCommandReturnValue ZoomInOut(OnZoomInOutParams param);
    PluginCommandReturnValue FocusNearFar(OnFocusNearFarParams param);
    PluginCommandReturnValue IrisOpenClose(OnIrisOpenCloseParams param);
    PluginCommandReturnValue HomePos(OnHomePosParams param);
    PluginCommandReturnValue SpecialFunctions(OnSpecialFunctionsParams param);
    /// <summary>
    /// Presets come as call-up, save and clear; the default position below repeats that trio with
    /// its own param types.
    /// </summary>
    PluginCommandReturnValue OnPrePosCallUp(OnPrePosCallUpParams param);
    PluginCommandReturnValue OnPrePosSave(OnPrePosSaveParams param);
    PluginCommandReturnValue OnPrePosClear(OnPrePosClearParams param);
    PluginCommandReturnValue OnDefaultPosCallUp(OnDefaultPosCallUpParams param);
    PluginCommandReturnValue OnDefaultPosSave(OnDefaultPosSaveParams param);
    PluginCommandReturnValue OnDefaultPosClear(OnDefaultPosClearParams param);
    /// <summary>
    /// Tour start and stop are separate calls, each with its own params type.
    /// </summary>
    PluginCommandReturnValue OnCameraTourStart(OnCameraTourStartParams param);
    PluginCommandReturnValue OnCameraTourStop(OnCameraTourStopParams param);
}
