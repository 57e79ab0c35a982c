/*
 * Wraps the outcome of a bulk module-creation request as an MVC action result that also carries a
 * typed outcome code. A caller can branch on Type or IsSuccess before the response is written.
 * Each static factory or conversion pairs one HTTP status with one ResultType member and builds a
 * new instance through the private constructor. ExecuteResultAsync then hands response writing to
 * the wrapped result unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement
{
    public class CreateModuleBulkResult : IActionResult
    {
        private readonly IActionResult _result;
        private readonly ResultType _type;

        public IActionResult ActualResult => _result;
        public ResultType Type => _type;
        /// <summary>
        /// True only for positive enum values, so Created counts as success while Special (0) and
        /// every negative failure code do not; a new success member needs a positive value for this
        /// to hold.
        /// </summary>
        public bool IsSuccess => (int)_type > 0;

        /// <summary>
        /// Any result passed in here is tagged Special, whatever status code it would write.
        /// </summary>
        public CreateModuleBulkResult(IActionResult result)
            : this(result, ResultType.Special)
        {
        }

        private CreateModuleBulkResult(IActionResult result, ResultType type)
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
            NotAllModulesCreated = -4,
            InternalServerError = -5,
            TheServiceIsNotAvailable = -6
        }

        /// <summary>
        /// Lets a controller return the created list directly; it yields the same 201 result that
        /// Created builds.
        /// </summary>
        public static implicit operator CreateModuleBulkResult(List<PluginModuleDto> result)
        {
            return new CreateModuleBulkResult(new ObjectResult(result) { StatusCode = StatusCodes.Status201Created }, ResultType.Created);
        }

        /// <summary>
        /// A bulk error body converts to 409 with NotAllModulesCreated, matching the
        /// NotAllModulesCreated factory.
        /// </summary>
        public static implicit operator CreateModuleBulkResult(ModuleBulkErrorResponseDto result)
        {
            return new CreateModuleBulkResult(new ObjectResult(result) { StatusCode = StatusCodes.Status409Conflict }, ResultType.NotAllModulesCreated);
        }

        /// <summary>
        /// A plain ErrorResponseDto always converts to 503, so a handler that wants another status
        /// for that body must call a factory or wrap its own result.
        /// </summary>
        public static implicit operator CreateModuleBulkResult(ErrorResponseDto result)
        {
            return new CreateModuleBulkResult(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);
        }

        public static CreateModuleBulkResult Created(List<PluginModuleDto> result)
        {
            return new CreateModuleBulkResult(new ObjectResult(result) { StatusCode = StatusCodes.Status201Created }, ResultType.Created);
        }

        /// <summary>
        /// Expression-bodied, so each read builds a new instance writing a bare 400 with no body.
        /// </summary>
        public static CreateModuleBulkResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

        public static CreateModuleBulkResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

        public static CreateModuleBulkResult NotAllModulesCreated(ModuleBulkErrorResponseDto result)
        {
            return new CreateModuleBulkResult(new ObjectResult(result) { StatusCode = StatusCodes.Status409Conflict }, ResultType.NotAllModulesCreated);
        }

        public static CreateModuleBulkResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

        public static CreateModuleBulkResult TheServiceIsNotAvailable(ErrorResponseDto result)
        {
            return new CreateModuleBulkResult(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);
        }

        /// <summary>
        /// Takes ActionResult rather than IActionResult because C# forbids user-defined conversions
        /// from interface types; an Ok() or NotFound() returned by a controller lands here as
        /// Special, so IsSuccess is false even for a 2xx status.
        /// </summary>
        public static implicit operator CreateModuleBulkResult(ActionResult result)
        {
            return new CreateModuleBulkResult(result);
        }

        public Task ExecuteResultAsync(ActionContext context)
        {
            return _result.ExecuteResultAsync(context);
        }
    }
}
