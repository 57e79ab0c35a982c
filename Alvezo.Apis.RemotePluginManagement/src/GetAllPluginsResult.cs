/*
 * Wraps the response of a list-all-plugins endpoint. The success path sends the list with 200 and
 * the tag OK, and each failure sends its own status with a negative tag. A returned
 * List<PluginDto> converts implicitly, while failures go through named factories.
 * ExecuteResultAsync writes whatever inner result was built.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class GetAllPluginsResult : IActionResult
{
    /// <summary>
    /// OK (1) is the only tag for which IsSuccess is true.
    /// </summary>
    public enum ResultType
    {
        Special = 0,
        OK = 1,
        BadRequest = -2,
        Unauthorized = -3,
        PluginLoaderNotFound = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6
    }

    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult => _result;

    public GetAllPluginsResult.ResultType Type => _type;

    public Boolean IsSuccess => (int)_type > 0;

    /// <summary>
    /// Special wraps results built elsewhere; IsSuccess is false for them whatever their status.
    /// </summary>
    public GetAllPluginsResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private GetAllPluginsResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Same output as OK: a 200 ObjectResult with the list as body, so an empty list is still sent
    /// with 200 and serialized as an empty collection.
    /// </summary>
    public static implicit operator GetAllPluginsResult(List<PluginDto> result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);

    public static GetAllPluginsResult OK(List<PluginDto> result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status200OK }, ResultType.OK);


    /// <summary>
    /// A new bare 400 per read, with no body.
    /// </summary>
    public static GetAllPluginsResult BadRequest => new (new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

    public static GetAllPluginsResult Unauthorized => new (new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

    /// <summary>
    /// Sends 404 with the error body and the tag PluginLoaderNotFound.
    /// </summary>
    public static GetAllPluginsResult PluginLoaderNotFound(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.PluginLoaderNotFound);

    public static GetAllPluginsResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

    public static GetAllPluginsResult TheServiceIsNotAvailable(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// ActionResult instances pass through tagged Special.
    /// </summary>
    public static implicit operator GetAllPluginsResult(ActionResult result) => new(result);

    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }
}
