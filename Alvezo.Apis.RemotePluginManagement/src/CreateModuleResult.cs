/*
 * Wraps the outcome of a single module-creation request as an MVC action result paired with a
 * typed outcome code that callers can test through Type or IsSuccess. Static factories and the
 * conversions each fix one HTTP status and one ResultType member, then go through the private
 * constructor. ExecuteResultAsync only forwards to the wrapped result, so the status written is
 * the one chosen at construction.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement
{
    public class CreateModuleResult : IActionResult
    {
        private readonly IActionResult _result;
        private readonly ResultType _type;

        public IActionResult ActualResult => _result;
        public ResultType Type => _type;
        /// <summary>
        /// Positive values mean success: only Created is true here, while Special and all negative
        /// codes are false.
        /// </summary>
        public bool IsSuccess => (int)_type > 0;

        /// <summary>
        /// Results made through this public constructor are tagged Special, which IsSuccess reports
        /// as false.
        /// </summary>
        public CreateModuleResult(IActionResult result)
            : this(result, ResultType.Special)
        {
        }

        private CreateModuleResult(IActionResult result, ResultType type)
        {
            _result = result;
            _type = type;
        }

        public enum ResultType
        {
            Special = 0,
            Created = 1,
            BadRequest = -2,
            Unauthorized = -3,
            PluginNotFound = -4,
            ModuleLimitExceeded = -5,
            InternalServerError = -6,
            TheServiceIsNotAvailable = -7
        }

        /// <summary>
        /// A created module converts straight to the 201 result, identical to Created.
        /// </summary>
        public static implicit operator CreateModuleResult(PluginModuleDto result)
        {
            return new CreateModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status201Created }, ResultType.Created);
        }

        public static CreateModuleResult Created(PluginModuleDto result)
        {
            return new CreateModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status201Created }, ResultType.Created);
        }

        /// <summary>
        /// Each read of this property creates a new 400 result with no body.
        /// </summary>
        public static CreateModuleResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

        public static CreateModuleResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

        /// <summary>
        /// Missing plugin maps to 404 with an error body, whereas an exceeded module limit below
        /// maps to 409.
        /// </summary>
        public static CreateModuleResult PluginNotFound(ErrorResponseDto result)
        {
            return new CreateModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginNotFound);
        }

        public static CreateModuleResult ModuleLimitExceeded(ErrorResponseDto result)
        {
            return new CreateModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status409Conflict }, ResultType.ModuleLimitExceeded);
        }

        public static CreateModuleResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

        public static CreateModuleResult TheServiceIsNotAvailable(ErrorResponseDto result)
        {
            return new CreateModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);
        }

        /// <summary>
        /// Declared on ActionResult because user-defined conversions from an interface are not
        /// allowed in C#; anything converted here keeps its own status but is typed Special.
        /// </summary>
        public static implicit operator CreateModuleResult(ActionResult result)
        {
            return new CreateModuleResult(result);
        }

        public Task ExecuteResultAsync(ActionContext context)
        {
            return _result.ExecuteResultAsync(context);
        }
    }
}
