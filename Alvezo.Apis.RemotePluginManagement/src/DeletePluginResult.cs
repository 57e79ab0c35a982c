/*
 * Wraps the response of a single plugin deletion. A success writes 204 with no body, while
 * failures write 400, 401, 404, 500 or 503 and carry a negative ResultType tag. Factories build
 * the inner result and tag together, and ExecuteResultAsync only forwards to the inner result.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class DeletePluginResult : IActionResult
{
    /// <summary>
    /// Deleted is the only member above zero and so the only one IsSuccess accepts.
    /// </summary>
    public enum ResultType
    {
        Special = 0,
        Deleted = 1,
        BadRequest = -2,
        Unauthorized = -3,
        PluginNotFound = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6
    }

    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult => _result;

    public DeletePluginResult.ResultType Type => _type;

    public Boolean IsSuccess => (int)_type > 0;

    /// <summary>
    /// Tags any supplied result Special, making IsSuccess false even if it writes 204.
    /// </summary>
    public DeletePluginResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private DeletePluginResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Each read of this property creates a new 204 StatusCodeResult; there is no DTO conversion
    /// because success has no body.
    /// </summary>
    public static DeletePluginResult Deleted => new(new StatusCodeResult(StatusCodes.Status204NoContent), ResultType.Deleted);

    public static DeletePluginResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

    public static DeletePluginResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

    /// <summary>
    /// Sends 404 with the ErrorResponseDto as body.
    /// </summary>
    public static DeletePluginResult PluginNotFound(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginNotFound);

    public static DeletePluginResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

    public static DeletePluginResult TheServiceIsNotAvailable(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Lets an action return a framework ActionResult as-is, tagged Special.
    /// </summary>
    public static implicit operator DeletePluginResult(ActionResult result) => new(result);

    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }
}
