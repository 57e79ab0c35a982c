/*
 * Pairs the response to deleting a media channel with a ResultType tag that callers can inspect.
 * The static members fix each status code and tag, and ExecuteResultAsync passes the request to
 * the wrapped result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class DeleteMediaChannelResult : IActionResult
{
    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult
    {
        get => _result;
    }

    public ResultType Type
    {
        get => _type;
    }

    public bool IsSuccess
    {
        // True only for Deleted (1); Special and all negative tags give false.
        get => (int)_type > 0;
    }

    /// <summary>
    /// Wraps any result untagged as Special, so its outcome cannot be told from IsSuccess.
    /// </summary>
    public DeleteMediaChannelResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private DeleteMediaChannelResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Success answers 204 with no body, and a new instance is built on each read.
    /// </summary>
    public static DeleteMediaChannelResult Deleted => new DeleteMediaChannelResult(new StatusCodeResult(204), ResultType.Deleted);
    public static DeleteMediaChannelResult BadRequest => new DeleteMediaChannelResult(new StatusCodeResult(400), ResultType.BadRequest);
    public static DeleteMediaChannelResult Unauthorized => new DeleteMediaChannelResult(new StatusCodeResult(401), ResultType.Unauthorized);
    /// <summary>
    /// Unlike the body-less failures, a missing channel returns 404 together with the error DTO.
    /// </summary>
    public static DeleteMediaChannelResult MediaChannelNotFound(ErrorResponseDto result) =>
        new DeleteMediaChannelResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.MediaChannelNotFound);
    public static DeleteMediaChannelResult InternalServerError => new DeleteMediaChannelResult(new StatusCodeResult(500), ResultType.InternalServerError);
    public static DeleteMediaChannelResult TheServiceIsNotAvailable(ErrorResponseDto result) =>
        new DeleteMediaChannelResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// There are no DTO conversions here, so only ActionResult converts implicitly; returning
    /// NoContent() through it gives a 204 tagged Special, with IsSuccess false.
    /// </summary>
    public static implicit operator DeleteMediaChannelResult(ActionResult result) =>
        new DeleteMediaChannelResult(result);

    /// <summary>
    /// The tag does not affect what is sent, since the wrapped result writes the whole response.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);

    public enum ResultType
    {
        Special = 0,

        // Positive results:
        Deleted = 1,

        // Negative results:
        BadRequest = -2,
        Unauthorized = -3,
        MediaChannelNotFound = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6,
    }
}
