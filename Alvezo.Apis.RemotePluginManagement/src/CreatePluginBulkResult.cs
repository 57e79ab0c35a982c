/*
 * Wraps the response of a bulk plugin-creation endpoint so an action can return one type while
 * each outcome maps to a fixed HTTP status and a ResultType tag. Factories and implicit
 * conversions build the inner IActionResult, either an ObjectResult with a body or a bare
 * StatusCodeResult, together with its tag. ExecuteResultAsync later hands the response writing to
 * that inner result. IsSuccess reads only the tag, never the status code.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class CreatePluginBulkResult : IActionResult
{
    /// <summary>
    /// Created is the only positive member, so it alone makes IsSuccess true; Special (0) and every
    /// negative member count as failure.
    /// </summary>
    public enum ResultType
    {
        Special = 0,
        Created = 1,
        BadRequest = -2,
        Unauthorized = -3,
        NotAllPluginsCreated = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6
    }

    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult => _result;

    public CreatePluginBulkResult.ResultType Type => _type;

    public Boolean IsSuccess => (int)_type > 0;


    /// <summary>
    /// Wraps any result as Special, so IsSuccess is false even for a 200 or 201 response; the
    /// result is not checked for null, and a null one makes ExecuteResultAsync throw
    /// NullReferenceException.
    /// </summary>
    public CreatePluginBulkResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private CreatePluginBulkResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Lets an action return a List&lt;PluginDto&gt; directly: it becomes a 201 ObjectResult tagged
    /// Created, the same as calling Created.
    /// </summary>
    public static implicit operator CreatePluginBulkResult(List<PluginDto> result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status201Created }, ResultType.Created);

    /// <summary>
    /// A PluginBulkErrorResponseDto converts to 409 and an ErrorResponseDto converts to 503, so
    /// returning either type selects that failure without a factory call.
    /// </summary>
    public static implicit operator CreatePluginBulkResult(PluginBulkErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status409Conflict }, ResultType.NotAllPluginsCreated);

    public static implicit operator CreatePluginBulkResult(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    public static CreatePluginBulkResult Created(List<PluginDto> result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status201Created }, ResultType.Created);

    /// <summary>
    /// Expression-bodied, so each read builds a new instance; the 400 response carries no body.
    /// </summary>
    public static CreatePluginBulkResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

    public static CreatePluginBulkResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

    public static CreatePluginBulkResult NotAllPluginsCreated(PluginBulkErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status409Conflict }, ResultType.NotAllPluginsCreated);

    public static CreatePluginBulkResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

    public static CreatePluginBulkResult TheServiceIsNotAvailable(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// C# forbids user-defined conversions from an interface, so this accepts the ActionResult
    /// class; for example, returning new OkResult() yields Special with IsSuccess false.
    /// </summary>
    public static implicit operator CreatePluginBulkResult(ActionResult result) => new(result);

    /// <summary>
    /// The wrapped result alone sets status and body; the tag never reaches the response.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }
}
