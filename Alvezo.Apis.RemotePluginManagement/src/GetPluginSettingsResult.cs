/*
 * Wraps the response of a plugin-settings read, tying each outcome to one HTTP status and a
 * ResultType tag. A PluginSettingsDto converts implicitly to a 200 result tagged OK, and failures
 * are built by named factories. ExecuteResultAsync forwards to the inner result, so the tag
 * affects only IsSuccess and Type, never the response.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class GetPluginSettingsResult : IActionResult
{
    /// <summary>
    /// OK is the single positive member; Special and all failures make IsSuccess false.
    /// </summary>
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

    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult => _result;

    public GetPluginSettingsResult.ResultType Type => _type;

    public Boolean IsSuccess => (int)_type > 0;

    /// <summary>
    /// Results passed in directly become Special, so a caller checking IsSuccess sees false even
    /// for a 200.
    /// </summary>
    public GetPluginSettingsResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private GetPluginSettingsResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// A returned PluginSettingsDto becomes a 200 ObjectResult with the settings as body, the same
    /// as calling OK.
    /// </summary>
    public static implicit operator GetPluginSettingsResult(PluginSettingsDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);

    public static GetPluginSettingsResult OK(PluginSettingsDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);


    /// <summary>
    /// Each read builds a fresh bodiless 400 result.
    /// </summary>
    public static GetPluginSettingsResult BadRequest => new (new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

    public static GetPluginSettingsResult Unauthorized => new (new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

    /// <summary>
    /// Sends 404 carrying the ErrorResponseDto.
    /// </summary>
    public static GetPluginSettingsResult PluginNotFound(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginNotFound);

    public static GetPluginSettingsResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

    public static GetPluginSettingsResult TheServiceIsNotAvailable(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Accepts the ActionResult class, because C# permits no conversion from the IActionResult
    /// interface.
    /// </summary>
    public static implicit operator GetPluginSettingsResult(ActionResult result) => new(result);

    /// <summary>
    /// Forwards to the wrapped result, which must be non-null.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }
}
