/*
 * Wraps the response of a multi-plugin delete. Beyond the single-delete outcomes it adds two
 * cases: 404 when nothing remains to delete and 409 for partial success. Each factory fixes one
 * status and one ResultType tag. IsSuccess looks only at the tag, and ExecuteResultAsync passes
 * the writing to the wrapped result.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class DeletePluginsResult : IActionResult
{
    /// <summary>
    /// Deleted is the only positive value; PartialSuccess is negative, so a partly completed delete
    /// counts as failure for IsSuccess.
    /// </summary>
    public enum ResultType
    {
        Special = 0,
        Deleted = 1,
        BadRequest = -2,
        Unauthorized = -3,
        NoMorePluginToBeDeletedExists = -4,
        PartialSuccess = -5,
        InternalServerError = -6,
        TheServiceIsNotAvailable = -7
    }

    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult => _result;

    public DeletePluginsResult.ResultType Type => _type;

    public Boolean IsSuccess => (int)_type > 0;

    /// <summary>
    /// Wraps any result as Special, so IsSuccess stays false even when the result writes 204.
    /// </summary>
    public DeletePluginsResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private DeletePluginsResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Builds a new 204 result on every read, with no body.
    /// </summary>
    public static DeletePluginsResult Deleted => new(new StatusCodeResult(StatusCodes.Status204NoContent), ResultType.Deleted);

    public static DeletePluginsResult BadRequest => new(new StatusCodeResult(StatusCodes.Status400BadRequest), ResultType.BadRequest);

    public static DeletePluginsResult Unauthorized => new(new StatusCodeResult(StatusCodes.Status401Unauthorized), ResultType.Unauthorized);

    /// <summary>
    /// Both this and PartialSuccess take an ErrorResponseDto and the type has no conversion from
    /// it, so only the factory name picks 404 or 409.
    /// </summary>
    public static DeletePluginsResult NoMorePluginToBeDeletedExists(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status404NotFound }, ResultType.NoMorePluginToBeDeletedExists);

    public static DeletePluginsResult PartialSuccess(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status409Conflict}, ResultType.PartialSuccess);

    public static DeletePluginsResult InternalServerError => new(new StatusCodeResult(StatusCodes.Status500InternalServerError), ResultType.InternalServerError);

    public static DeletePluginsResult TheServiceIsNotAvailable(ErrorResponseDto result) => new(new ObjectResult(result) { StatusCode = StatusCodes.Status503ServiceUnavailable }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Accepts the ActionResult class, since interfaces cannot be conversion sources, and tags it
    /// Special.
    /// </summary>
    public static implicit operator DeletePluginsResult(ActionResult result) => new(result);

    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }
}
