/*
 * Wraps the outcome of validating plugin settings as an MVC action result paired with a typed
 * outcome code. Unlike the by-ID variant, the not-found case here is about a plugin type. A
 * CameraFeedbackDto, returned directly or via ValidationSucceeded, becomes a 200 ObjectResult.
 * Each failure gets one fixed status, with 502 for a gateway-status failure and 503 for an
 * unavailable service. ExecuteResultAsync delegates writing to the wrapped result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement
{
    public class ValidateSettingsResult : IActionResult
    {
        private readonly IActionResult _result;
        private readonly ResultType _type;

        public IActionResult ActualResult => _result;
        public ResultType Type => _type;
        /// <summary>
        /// Success means a positive code, and ValidationSucceeded is the only one.
        /// </summary>
        public bool IsSuccess => (int)_type > 0;

        public ValidateSettingsResult(IActionResult result)
            : this(result, ResultType.Special)
        {
        }

        private ValidateSettingsResult(IActionResult result, ResultType type)
        {
            _result = result;
            _type = type;
        }

        public enum ResultType
        {
            Special = 0,
            ValidationSucceeded = 1,
            BadRequest = -2,
            Unauthorized = -3,
            PluginTypeNotFound = -4,
            InternalServerError = -5,
            InvalidGatewayStatus = -6,
            TheServiceIsNotAvailable = -7
        }

        /// <summary>
        /// Same 200 result as ValidationSucceeded, letting a handler return the feedback directly.
        /// </summary>
        public static implicit operator ValidateSettingsResult(CameraFeedbackDto result)
        {
            return new ValidateSettingsResult(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.ValidationSucceeded);
        }

        public static ValidateSettingsResult ValidationSucceeded(CameraFeedbackDto result)
        {
            return new ValidateSettingsResult(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.ValidationSucceeded);
        }

        public static ValidateSettingsResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

        public static ValidateSettingsResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

        /// <summary>
        /// Unknown plugin type maps to 404 with the error body.
        /// </summary>
        public static ValidateSettingsResult PluginTypeNotFound(ErrorResponseDto result)
        {
            return new ValidateSettingsResult(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginTypeNotFound);
        }

        public static ValidateSettingsResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

        /// <summary>
        /// Sends 502 with the error body, kept apart from the 503 used for an unavailable service.
        /// </summary>
        public static ValidateSettingsResult InvalidGatewayStatus(ErrorResponseDto result)
        {
            return new ValidateSettingsResult(new ObjectResult(result) { StatusCode = StatusCodes.Status502BadGateway }, ResultType.InvalidGatewayStatus);
        }

        public static ValidateSettingsResult TheServiceIsNotAvailable(ErrorResponseDto result)
        {
            return new ValidateSettingsResult(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);
        }

        /// <summary>
        /// Uses ActionResult since C# rejects user-defined conversions from interface types;
        /// results converted here are tagged Special and report IsSuccess false.
        /// </summary>
        public static implicit operator ValidateSettingsResult(ActionResult result)
        {
            return new ValidateSettingsResult(result);
        }

        public Task ExecuteResultAsync(ActionContext context)
        {
            return _result.ExecuteResultAsync(context);
        }
    }
}
