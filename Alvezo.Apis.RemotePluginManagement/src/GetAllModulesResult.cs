/*
 * Wraps the outcome of listing a plugin's modules as an MVC action result paired with a typed
 * outcome code for callers to inspect via Type or IsSuccess. A module list, either returned
 * directly or passed to OK, becomes a 200 ObjectResult typed OK. Failures pick a fixed status per
 * ResultType member. ExecuteResultAsync delegates writing to the wrapped result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement
{
    public class GetAllModulesResult : IActionResult
    {
        private readonly IActionResult _result;
        private readonly ResultType _type;

        public IActionResult ActualResult => _result;
        public ResultType Type => _type;
        /// <summary>
        /// True only for OK (1); Special (0) and the negative failure codes are false.
        /// </summary>
        public bool IsSuccess => (int)_type > 0;

        public GetAllModulesResult(IActionResult result)
            : this(result, ResultType.Special)
        {
        }

        private GetAllModulesResult(IActionResult result, ResultType type)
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
            PluginNotFound = -4,
            InternalServerError = -5,
            TheServiceIsNotAvailable = -6
        }

        /// <summary>
        /// Same 200 result as OK, so a controller can return the list as is.
        /// </summary>
        public static implicit operator GetAllModulesResult(List<PluginModuleDto> result)
        {
            return new GetAllModulesResult(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);
        }

        public static GetAllModulesResult OK(List<PluginModuleDto> result)
        {
            return new GetAllModulesResult(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);
        }

        /// <summary>
        /// A new bare 400 instance is built on each access.
        /// </summary>
        public static GetAllModulesResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

        public static GetAllModulesResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

        /// <summary>
        /// A missing plugin maps to 404 with the error body as payload.
        /// </summary>
        public static GetAllModulesResult PluginNotFound(ErrorResponseDto result)
        {
            return new GetAllModulesResult(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginNotFound);
        }

        public static GetAllModulesResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

        public static GetAllModulesResult TheServiceIsNotAvailable(ErrorResponseDto result)
        {
            return new GetAllModulesResult(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);
        }

        /// <summary>
        /// ActionResult is used because C# allows no user-defined conversion from an interface
        /// type; results arriving this way are typed Special and report IsSuccess false.
        /// </summary>
        public static implicit operator GetAllModulesResult(ActionResult result)
        {
            return new GetAllModulesResult(result);
        }

        public Task ExecuteResultAsync(ActionContext context)
        {
            return _result.ExecuteResultAsync(context);
        }
    }
}
