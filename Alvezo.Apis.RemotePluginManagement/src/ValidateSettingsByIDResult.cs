/*
 * Wraps the outcome of validating settings for a plugin identified by ID as an MVC action result
 * paired with a typed outcome code. Callers can branch on Type or IsSuccess. A CameraFeedbackDto,
 * returned directly or via ValidationSucceeded, becomes a 200 ObjectResult. Each failure maps to a
 * fixed status, including 502 for a gateway-status failure. ExecuteResultAsync forwards to the
 * wrapped result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement
{
    public class ValidateSettingsByIDResult : IActionResult
    {
        private readonly IActionResult _result;
        private readonly ResultType _type;

        public IActionResult ActualResult => _result;
        public ResultType Type => _type;
        /// <summary>
        /// True only for ValidationSucceeded; Special and all negative codes are false.
        /// </summary>
        public bool IsSuccess => (int)_type > 0;

        /// <summary>
        /// A result passed here is typed Special, which is neither success nor one of the named
        /// failures.
        /// </summary>
        public ValidateSettingsByIDResult(IActionResult result)
            : this(result, ResultType.Special)
        {
        }

        private ValidateSettingsByIDResult(IActionResult result, ResultType type)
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
            PluginNotFound = -4,
            InternalServerError = -5,
            InvalidGatewayStatus = -6,
            TheServiceIsNotAvailable = -7
        }

        /// <summary>
        /// Identical to ValidationSucceeded, so a handler may return the feedback object directly.
        /// </summary>
        public static implicit operator ValidateSettingsByIDResult(CameraFeedbackDto result)
        {
            return new ValidateSettingsByIDResult(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.ValidationSucceeded);
        }

        public static ValidateSettingsByIDResult ValidationSucceeded(CameraFeedbackDto result)
        {
            return new ValidateSettingsByIDResult(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.ValidationSucceeded);
        }

        public static ValidateSettingsByIDResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

        public static ValidateSettingsByIDResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

        /// <summary>
        /// Unknown plugin ID maps to 404 with the error body.
        /// </summary>
        public static ValidateSettingsByIDResult PluginNotFound(ErrorResponseDto result)
        {
            return new ValidateSettingsByIDResult(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginNotFound);
        }

        public static ValidateSettingsByIDResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

        /// <summary>
        /// Gateway-status failures map to 502 Bad Gateway with the error body, distinct from the
        /// 503 used when the service is unavailable.
        /// </summary>
        public static ValidateSettingsByIDResult InvalidGatewayStatus(ErrorResponseDto result)
        {
            return new ValidateSettingsByIDResult(new ObjectResult(result) { StatusCode = StatusCodes.Status502BadGateway }, ResultType.InvalidGatewayStatus);
        }

        public static ValidateSettingsByIDResult TheServiceIsNotAvailable(ErrorResponseDto result)
        {
            return new ValidateSettingsByIDResult(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);
        }

        /// <summary>
        /// Declared on ActionResult because C# does not permit user-defined conversions from
        /// interfaces; converted results keep their status but are typed Special.
        /// </summary>
        public static implicit operator ValidateSettingsByIDResult(ActionResult result)
        {
            return new ValidateSettingsByIDResult(result);
        }

        public Task ExecuteResultAsync(ActionContext context)
        {
            return _result.ExecuteResultAsync(context);
        }
    }
}
