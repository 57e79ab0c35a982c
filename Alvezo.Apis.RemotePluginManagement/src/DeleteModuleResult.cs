/*
 * Wraps the outcome of a module deletion as an MVC action result paired with a typed outcome code,
 * letting callers check Type or IsSuccess before the response runs. Success has no body: Deleted
 * writes a bare 204. The not-found and unavailable cases carry an error body through ObjectResult.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement
{
    public class DeleteModuleResult : IActionResult
    {
        private readonly IActionResult _result;
        private readonly ResultType _type;

        public IActionResult ActualResult => _result;
        public ResultType Type => _type;
        /// <summary>
        /// Only Deleted, the one positive member, makes this true; Special and the negative codes
        /// give false.
        /// </summary>
        public bool IsSuccess => (int)_type > 0;

        public DeleteModuleResult(IActionResult result)
            : this(result, ResultType.Special)
        {
        }

        private DeleteModuleResult(IActionResult result, ResultType type)
        {
            _result = result;
            _type = type;
        }

        public enum ResultType
        {
            Special = 0,
            Deleted = 1,
            BadRequest = -2,
            Unauthorized = -3,
            ModuleNotFound = -4,
            InternalServerError = -5,
            TheServiceIsNotAvailable = -6
        }

        /// <summary>
        /// Unlike the other files there is no conversion from a DTO, so this property is the only
        /// way to get a result typed Deleted.
        /// </summary>
        public static DeleteModuleResult Deleted => new(new StatusCodeResult(StatusCodes.Status204NoContent), ResultType.Deleted);

        public static DeleteModuleResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

        public static DeleteModuleResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

        public static DeleteModuleResult ModuleNotFound(ErrorResponseDto result)
        {
            return new DeleteModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.ModuleNotFound);
        }

        public static DeleteModuleResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

        public static DeleteModuleResult TheServiceIsNotAvailable(ErrorResponseDto result)
        {
            return new DeleteModuleResult(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);
        }

        /// <summary>
        /// Uses ActionResult because C# rejects user-defined conversions from interfaces; such
        /// results are typed Special even when they write 204.
        /// </summary>
        public static implicit operator DeleteModuleResult(ActionResult result)
        {
            return new DeleteModuleResult(result);
        }

        public Task ExecuteResultAsync(ActionContext context)
        {
            return _result.ExecuteResultAsync(context);
        }
    }
}
