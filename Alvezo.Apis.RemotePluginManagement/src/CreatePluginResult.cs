/*
 * Wraps the response of a single plugin-creation endpoint, pairing each outcome's HTTP status with
 * a ResultType tag that callers can inspect through Type and IsSuccess. Named factories or
 * implicit conversions produce the inner result, and ExecuteResultAsync forwards to it so MVC
 * writes exactly that status and body.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class CreatePluginResult : IActionResult
{
    /// <summary>
    /// Only Created (1) is positive; IsSuccess treats Special (0) and the negative failures alike
    /// as unsuccessful.
    /// </summary>
    public enum ResultType
    {
        Special = 0,
        Created = 1,
        BadRequest = -2,
        Unauthorized = -3,
        PluginLoaderNotFound = -4,
        PluginInstanceLimitExceeded = -5,
        InternalServerError = -6,
        TheServiceIsNotAvailable = -7
    }

    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult => _result;

    public CreatePluginResult.ResultType Type => _type;

    public Boolean IsSuccess => (int)_type > 0;

    /// <summary>
    /// Takes an arbitrary result as Special, which keeps IsSuccess false whatever status the result
    /// writes.
    /// </summary>
    public CreatePluginResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private CreatePluginResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// A returned PluginDto becomes a 201 ObjectResult tagged Created, the same as calling Created.
    /// </summary>
    public static implicit operator CreatePluginResult(PluginDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status201Created }, ResultType.Created);

    public static CreatePluginResult Created(PluginDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status201Created }, ResultType.Created);


    public static CreatePluginResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

    public static CreatePluginResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

    /// <summary>
    /// ErrorResponseDto backs 404, 409 and 503 here and has no implicit conversion, so the named
    /// factory decides the status; for example, PluginInstanceLimitExceeded(dto) yields 409 with
    /// dto as body.
    /// </summary>
    public static CreatePluginResult PluginLoaderNotFound(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginLoaderNotFound);

    public static CreatePluginResult PluginInstanceLimitExceeded(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status409Conflict }, ResultType.PluginInstanceLimitExceeded);

    public static CreatePluginResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

    public static CreatePluginResult TheServiceIsNotAvailable(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// User-defined conversions from interfaces are not allowed in C#, so only the ActionResult
    /// class converts; the outcome is tagged Special.
    /// </summary>
    public static implicit operator CreatePluginResult(ActionResult result) => new(result);

    /// <summary>
    /// Delegates entirely to the wrapped result, which must not be null.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }
}
