/*
 * Wraps the action result of a version request with a tag saying what it holds, so an
 * implementation can return either a version object or any other MVC result, and executing it
 * simply runs the wrapped result.
 */
using Alvezo.Apis.SystemInfoData;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using System.Threading.Tasks;

namespace Alvezo.Apis.SystemInfoData
{
    public class GetVersionResult : IActionResult
    {
        private readonly IActionResult _result;
        private readonly ResultType _type;

        public IActionResult ActualResult => _result;

        public ResultType Type => _type;

        /// <summary>
        /// Relies on Special being 0: only VersionInfo (1) counts as success, so a NotFound result
        /// converted from ActionResult reports false.
        /// </summary>
        public bool IsSuccess => _type > 0;

        public GetVersionResult(IActionResult result)
            : this(result, ResultType.Special)
        { }

        private GetVersionResult(IActionResult result, ResultType type)
        {
            _result = result;
            _type = type;
        }

        public static implicit operator GetVersionResult(SystemVersion result) => new GetVersionResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.VersionInfo);

        public static GetVersionResult VersionInfo(SystemVersion result) => new GetVersionResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.VersionInfo);

        public static implicit operator GetVersionResult(Microsoft.AspNetCore.Mvc.ActionResult result) => new GetVersionResult(result);

        public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);

        public enum ResultType
        {
            Special = 0,

            VersionInfo = 1,
        }
    }
}
