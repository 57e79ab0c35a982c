/*
 * Wraps the response of a single-plugin lookup so each outcome carries a fixed HTTP status and a
 * ResultType tag. A PluginDto converts implicitly to a 200 result, failures come from named
 * factories, and ExecuteResultAsync forwards to the stored inner result.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class GetPluginResult : IActionResult
{
    /// <summary>
    /// Every failure is negative and Special is 0, so IsSuccess is true for OK alone.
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

    public GetPluginResult.ResultType Type => _type;

    public Boolean IsSuccess => (int)_type > 0;

    /// <summary>
    /// Any result passed here is tagged Special and reports IsSuccess false.
    /// </summary>
    public GetPluginResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private GetPluginResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Returning a PluginDto from an action gives 200 with the DTO as body, identical to OK.
    /// </summary>
    public static implicit operator GetPluginResult(PluginDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);

    public static GetPluginResult OK(PluginDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);


    public static GetPluginResult BadRequest => new (new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

    public static GetPluginResult Unauthorized => new (new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

    /// <summary>
    /// Sends 404 whose body is the ErrorResponseDto.
    /// </summary>
    public static GetPluginResult PluginNotFound(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginNotFound);

    public static GetPluginResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

    public static GetPluginResult TheServiceIsNotAvailable(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Framework ActionResult values convert here and are tagged Special.
    /// </summary>
    public static implicit operator GetPluginResult(ActionResult result) => new(result);

    /// <summary>
    /// Status and body come only from the wrapped result.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }
}
