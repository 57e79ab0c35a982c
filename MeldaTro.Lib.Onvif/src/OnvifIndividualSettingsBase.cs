using MeldaTro.Sdk;

namespace MeldaTro.Lib.Onvif
{
    /// <summary>
    /// Base class for Onvif specific <see cref="IndividualPluginSettingsBase"/>
    /// </summary>
    public class OnvifIndividualSettingsBase : IndividualPluginSettingsBase
    {
        /// <summary>
        /// Fallback index used when a video source cannot be chosen otherwise; defaults to 4.
        /// </summary>
        public int FallbackVideoSourceIndex { get; set; } = 4;

        /// <summary>
        /// Indicator if ForceProfileS should be used to determine
        /// a channel without credentials. This may work but could be
        /// deprecated with onvif profile T compatibility.
        /// </summary>
        public bool ForceProfileS { get; set; } = false;

        /// <summary>
        /// Gets/Sets the deadzone variable used for PTZ Relative Move.
        /// Defines how sensitive the controller should react to the
        /// direction the joystick is pushed. Larger values render
        /// the joystick less sensitive. A value of 0 means that the joystick
        /// is directly linked to the speed generated.
        /// </summary>
        public float PtzStickDeadzone { get; set; } = 20.0f;

        /// <summary>
        /// Gets/Sets the minimum speed (per ONVIF spec) for the ONVIF plugin
        /// uses this to determine whether the camera should continue to move
        /// when the control stick isn't fully in one direction.
        /// Larger values are less sensitive and require the stick to be pushed
        /// more in one direction for the camera to move.
        /// Only used with /RelativeMove.
        /// </summary>
        public float PtzMinimumMoveSpeed { get; set; } = 0.1f;

        /// <summary>
        /// Gets/Sets whether the movement speed is exponential. If set the FlowGroove
        /// control stick will have a more exponential rate of change.
        /// Exponential speed can be difficult to control fine movement.
        /// Only used with /RelativeMove.
        /// </summary>
        public bool PtzStickExponential { get; set; } = true;
    }
}
