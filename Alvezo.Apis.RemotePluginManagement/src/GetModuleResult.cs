/*
 * Wraps the outcome of fetching one module as an MVC action result paired with a typed outcome
 * code callers can test through Type or IsSuccess. A module, either returned directly or passed to
 * OK, becomes a 200 ObjectResult. Each failure factory fixes its own status and ResultType member.
 * Writing the response is left entirely to the wrapped result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement
{
    public class GetModuleResult : IActionResult
    {
        private readonly IActionResult _result;
        private readonly ResultType _type;

        public IActionResult ActualResult => _result;
        public ResultType Type => _type;
        /// <summary>
        /// Only OK, the single positive member, counts as success.
        /// </summary>
        public bool IsSuccess => (int)_type > 0;

        public GetModuleResult(IActionResult result)
            : this(result, ResultType.Special)
        {
        }

        private GetModuleResult(IActionResult result, ResultType type)
        {
            _result = result;
            _type = type;
        }

        public enum ResultType
        {
            Special = 0,
            OK = 1,
            BadRequest = -2,
            Unauthorized = -3,
            ModuleNotFound = -4,
            InternalServerError = -5,
            TheServiceIsNotAvailable = -6
        }

        /// <summary>
        /// Returning a PluginModuleDto from a handler yields the same 200 result that OK builds.
        /// </summary>
        public static implicit operator GetModuleResult(PluginModuleDto result)
        {
            return new GetModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);
        }

        public static GetModuleResult OK(PluginModuleDto result)
        {
            return new GetModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);
        }

        /// <summary>
        /// Each access creates a new 400 result without a body.
        /// </summary>
        public static GetModuleResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

        public static GetModuleResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

        /// <summary>
        /// Absent module maps to 404 carrying the error body.
        /// </summary>
        public static GetModuleResult ModuleNotFound(ErrorResponseDto result)
        {
            return new GetModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.ModuleNotFound);
        }

        public static GetModuleResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

        public static GetModuleResult TheServiceIsNotAvailable(ErrorResponseDto result)
        {
            return new GetModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);
        }

        /// <summary>
        /// Typed on ActionResult since C# forbids conversions from interfaces; any such result is
        /// tagged Special regardless of its status.
        /// </summary>
        public static implicit operator GetModuleResult(ActionResult result)
        {
            return new GetModuleResult(result);
        }

        public Task ExecuteResultAsync(ActionContext context)
        {
            return _result.ExecuteResultAsync(context);
        }
    }
}
