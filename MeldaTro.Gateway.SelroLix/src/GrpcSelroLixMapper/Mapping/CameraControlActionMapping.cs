/*
 * Turns camera-control requests (HTTP pass-through, pan, tilt, zoom, focus, iris, presets,
 * function keys, tours, day/night and area zoom) into plugin command wrappers. Each Map method
 * fills exactly one parameter block of a fresh PTZModuleCommandParam. It hands that block, with
 * the settings' RemotePluginId and the target module id, to
 * GenericToGrpcMapping.CreateAndPublishPTZModuleCommand, which only builds and returns the
 * wrapper. The three FromString/FromInt helpers turn loose string or integer input into plugin
 * enums, falling back to a default instead of failing. No state is shared between calls, so the
 * methods can be used in any order.
 */
using GrpcSelroLixMapper.Helper;
using PluginLoader;
using PluginLoader.Enums;
using MeldaTro.Api.Gateway.v2.Models;
using System;
using System.Text;
using Google.Protobuf;

namespace GrpcSelroLixMapper.Mapping
{
    static class CameraControlActionMapping
    {

        /// <summary>
        /// Upper-cases the method before matching, so "post" and "Post" both give Post. Any
        /// unrecognised verb such as "PATCH" or "HEAD" falls back to Get instead of throwing. A
        /// null method throws NullReferenceException from ToUpper.
        /// </summary>
        internal static RequestMethod RequestMethodFromString(string method)
        {
            switch (method.ToUpper())
            {
                case "GET":
                    return RequestMethod.Get;
                case "POST":
                    return RequestMethod.Post;
                case "PUT":
                    return RequestMethod.Put;
                case "DELETE":
                    return RequestMethod.Delete;
                default:
                    return RequestMethod.Get;
            }
        }
        /// <summary>
        /// Maps 0 to Day, 1 to Night and 2 to Auto. Every other value, for example -1 or 7, also
        /// yields Auto, so out-of-range input quietly selects automatic mode.
        /// </summary>
        internal static DayNightMode DayNightModeFromInt(int mode)
        {
            switch (mode)
            {
                case 0:
                    return DayNightMode.Day;
                case 1:
                    return DayNightMode.Night;
                case 2:
                    return DayNightMode.Auto;
                default:
                    return DayNightMode.Auto;
            }
        }
        /// <summary>
        /// Maps 0 to In, 1 to Out and 2 to Stop. Any other integer also gives Stop, so an unknown
        /// value is treated the same as an explicit stop.
        /// </summary>
        internal static ZoomDirection ZoomDirectionFromInt(int direction)
        {
            switch (direction)
            {
                case 0:
                    return ZoomDirection.In;
                case 1:
                    return ZoomDirection.Out;
                case 2:
                    return ZoomDirection.Stop;
                default:
                    return ZoomDirection.Stop;
            }
        }
        internal static PluginCommandWrapper MapHttpCommandAction(
            PluginMapperSettings pluginSettings,
            Guid  moduleId,
            string url,
            string method,
            string body)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnHttpCommandParams = new PluginLoader.Modules.OnHTTPCommandParams
                {
                    Path = new Uri(url).PathAndQuery,
                    Body = Convert.ToBase64String(Encoding.UTF8.GetBytes(body)),
                    Method = RequestMethodFromString(method),
                    Options = ""
                }
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// Same HTTP pass-through as MapHttpCommandAction, but the caller supplies the path
        /// directly and it is forwarded unchanged, with no URL parsing. The defaults send a GET
        /// with an empty body, which encodes to an empty Base64 string.
        /// </summary>
        internal static PluginCommandWrapper MapCameraRawOutput(
            PluginMapperSettings pluginSettings, 
            Guid moduleId, 
            string path, 
            string method = "GET", 
            string body = "")
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnHttpCommandParams = new PluginLoader.Modules.OnHTTPCommandParams
                {
                    Path = path,
                    Body = Convert.ToBase64String(Encoding.UTF8.GetBytes(body)),
                    Method = RequestMethodFromString(method),
                    Options = ""
                }
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// Speed is forwarded as given, with no range check or clamping. The same holds for the
        /// tilt, zoom, focus and iris methods below.
        /// </summary>
        internal static PluginCommandWrapper MapPanAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int speed)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnPanParams = new PluginLoader.Modules.OnPanParams
                {
                    Speed = speed
                }
            }, pluginSettings.RemotePluginId, moduleId);

        internal static PluginCommandWrapper MapTiltAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int speed)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnTiltParams = new PluginLoader.Modules.OnTiltParams
                {
                    Speed = speed
                }
            }, pluginSettings.RemotePluginId, moduleId);

        internal static PluginCommandWrapper MapZoomInOutAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int speed)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnZoomInOutParams = new PluginLoader.Modules.OnZoomInOutParams
                {
                    Speed = speed
                }
            }, pluginSettings.RemotePluginId, moduleId);

        internal static PluginCommandWrapper MapFocusNearFarAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int speed)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnFocusNearFarParams = new PluginLoader.Modules.OnFocusNearFarParams
                {
                    Speed = speed
                }
            }, pluginSettings.RemotePluginId, moduleId);
        internal static PluginCommandWrapper MapIrisOpenCloseAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int speed)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnIrisOpenCloseParams = new PluginLoader.Modules.OnIrisOpenCloseParams
                {
                    Speed = speed
                }
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// Pos is passed through unchanged as the preset number. The save and clear methods below
        /// follow the same pattern, each with its own parameter block.
        /// </summary>
        internal static PluginCommandWrapper MapPrePosCallUpAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int pos)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnPrePosCallUpParams = new PluginLoader.Modules.OnPrePosCallUpParams
                {
                    Position = pos
                }
            }, pluginSettings.RemotePluginId, moduleId);

        internal static PluginCommandWrapper MapPrePosSaveAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int pos)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnPrePosSaveParams = new PluginLoader.Modules.OnPrePosSaveParams
                {
                    Position = pos
                }
            }, pluginSettings.RemotePluginId, moduleId);

        internal static PluginCommandWrapper MapPrePosClearAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int pos)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnPrePosClearParams = new PluginLoader.Modules.OnPrePosClearParams
                {
                    Position = pos
                }
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// Carries no arguments: an empty OnDefaultPosCallUpParams is enough to select the action.
        /// </summary>
        internal static PluginCommandWrapper MapDefaultPosCallUpAction(
            PluginMapperSettings pluginSettings, Guid moduleId)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnDefaultPosCallUpParams = new PluginLoader.Modules.OnDefaultPosCallUpParams()
            }, pluginSettings.RemotePluginId, moduleId);

        internal static PluginCommandWrapper MapDefaultPosSaveAction(
            PluginMapperSettings pluginSettings, Guid moduleId)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnPrePosSaveParams = new PluginLoader.Modules.OnPrePosSaveParams()
            }, pluginSettings.RemotePluginId, moduleId);

        internal static PluginCommandWrapper MapDefaultPosClearAction(
            PluginMapperSettings pluginSettings, Guid moduleId)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnPrePosClearParams = new PluginLoader.Modules.OnPrePosClearParams()
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// Like the other argument-less actions, this sends an empty parameter block whose presence
        /// alone selects the command.
        /// </summary>
        internal static PluginCommandWrapper MapHomePosAction(
            PluginMapperSettings pluginSettings, Guid moduleId)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnHomePosParams = new PluginLoader.Modules.OnHomePosParams()
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// KeyType and state are forwarded together. When the caller omits keyId, SpecialKey is
        /// sent as -1.
        /// </summary>
        internal static PluginCommandWrapper MapFunctionKeyAction(
            PluginMapperSettings pluginSettings, Guid moduleId, FunctionKeyType keyType, bool state, int keyId = -1)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnSpecialFunctionsParams = new PluginLoader.Modules.OnSpecialFunctionsParams
                {
                    State = state,
                    KeyType = keyType,
                    SpecialKey = keyId
                }
            }, pluginSettings.RemotePluginId, moduleId);

        internal static PluginCommandWrapper MapTourStartAction(
            PluginMapperSettings pluginSettings, Guid moduleId, int tourId, string tourName, bool start)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnCameraTourStartParams = new PluginLoader.Modules.OnCameraTourStartParams
                {
                    TourID = tourId,
                    TourName = tourName
                }
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// An empty OnCameraTourStopParams carries no tour id or name, so nothing identifies a
        /// particular tour.
        /// </summary>
        internal static PluginCommandWrapper MapTourStopAction(
            PluginMapperSettings pluginSettings, Guid moduleId)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnCameraTourStopParams = new PluginLoader.Modules.OnCameraTourStopParams()
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// Mode goes through DayNightModeFromInt, so for example 1 becomes Night and 5 becomes
        /// Auto.
        /// </summary>
        internal static PluginCommandWrapper MapDayNightMode(
            PluginMapperSettings pluginSettings, Guid moduleId, int mode)
        =>
          GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnDayNightModeParams = new PluginLoader.Modules.OnDayNightModeParams
                {
                    Mode = DayNightModeFromInt(mode)
                }
            }, pluginSettings.RemotePluginId, moduleId);

        /// <summary>
        /// X and Y are forwarded as floats, alongside the integer rectangle and overall width and
        /// height, with no scaling or validation here. Only zoomDirection is converted, via
        /// ZoomDirectionFromInt: 0 zooms in, 1 zooms out and anything else maps to Stop.
        /// </summary>
        internal static PluginCommandWrapper MapCameraAreaZoom(
            PluginMapperSettings pluginSettings, Guid moduleId, float x, float y, int zoomDirection, int rectangleWidth, int rectangleHeight, int width, int height)
        => 
            GenericToGrpcMapping.CreateAndPublishPTZModuleCommand(
            new PluginLoader.Modules.PTZModuleCommandParam
            {
                OnCameraAreaZoomParams = new PluginLoader.Modules.OnCameraAreaZoomParams
                {
                    X = x,
                    Y = y,
                    ZoomDirection = ZoomDirectionFromInt(zoomDirection),
                    RectangleWidth = rectangleWidth,
                    RectangleHeight = rectangleHeight,
                    Width = width,
                    Height = height
                }
            }, pluginSettings.RemotePluginId, moduleId);
    }
}
