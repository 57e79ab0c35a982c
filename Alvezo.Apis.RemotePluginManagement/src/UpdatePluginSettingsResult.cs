/*
 * Wraps the response of a plugin-settings update, pairing each outcome with a fixed HTTP status
 * and a ResultType tag. On success the updated PluginSettingsDto is sent back with 200, rather
 * than an empty 204, tagged SettingsUpdated. Failures come from named factories, and
 * ExecuteResultAsync forwards to whichever inner result was built.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class UpdatePluginSettingsResult : IActionResult
{
    /// <summary>
    /// SettingsUpdated (1) is the only value IsSuccess accepts; Special (0) and the negative
    /// failures do not.
    /// </summary>
    public enum ResultType
    {
        Special = 0,
        SettingsUpdated = 1,
        BadRequest = -2,
        Unauthorized = -3,
        PluginNotFound = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6
    }

    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult => _result;

    public UpdatePluginSettingsResult.ResultType Type => _type;

    public Boolean IsSuccess => (int)_type > 0;

    /// <summary>
    /// Tags the given result Special, so IsSuccess is false regardless of its status code.
    /// </summary>
    public UpdatePluginSettingsResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private UpdatePluginSettingsResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Returning a PluginSettingsDto gives the same 200 result and SettingsUpdated tag as the
    /// factory below.
    /// </summary>
    public static implicit operator UpdatePluginSettingsResult(PluginSettingsDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.SettingsUpdated);

    public static UpdatePluginSettingsResult SettingsUpdated(PluginSettingsDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.SettingsUpdated);


    /// <summary>
    /// Creates a new bodiless 400 result on each read.
    /// </summary>
    public static UpdatePluginSettingsResult BadRequest => new (new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

    public static UpdatePluginSettingsResult Unauthorized => new (new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

    /// <summary>
    /// Sends 404 with the ErrorResponseDto as body.
    /// </summary>
    public static UpdatePluginSettingsResult PluginNotFound(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginNotFound);

    public static UpdatePluginSettingsResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

    public static UpdatePluginSettingsResult TheServiceIsNotAvailable(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Framework ActionResult values convert here, tagged Special.
    /// </summary>
    public static implicit operator UpdatePluginSettingsResult(ActionResult result) => new(result);

    /// <summary>
    /// The wrapped result alone writes status and body.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }
}
