/*
 * Pairs the response to updating one media channel with a ResultType tag. Factories and implicit
 * conversions set both the status code and the tag, and ExecuteResultAsync leaves the writing to
 * the wrapped result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class UpdateMediaChannelResult : IActionResult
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
        // For example, Updated(dto) is tagged 1 and gives true, while Unauthorized is tagged -3
        // and gives false.
        get => (int)_type > 0;
    }

    /// <summary>
    /// Results wrapped here are tagged Special, so IsSuccess is false even for a 200.
    /// </summary>
    public UpdateMediaChannelResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private UpdateMediaChannelResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Returning a MediaChannelDto from an action gives a 200 ObjectResult tagged Updated, the same
    /// as Updated(dto).
    /// </summary>
    public static implicit operator UpdateMediaChannelResult(MediaChannelDto result) =>
        new UpdateMediaChannelResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.Updated);
    public static UpdateMediaChannelResult Updated(MediaChannelDto result) =>
        new UpdateMediaChannelResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.Updated);
    /// <summary>
    /// Each read creates a new wrapper that sends only a status code.
    /// </summary>
    public static UpdateMediaChannelResult BadRequest => new UpdateMediaChannelResult(new StatusCodeResult(400), ResultType.BadRequest);
    public static UpdateMediaChannelResult Unauthorized => new UpdateMediaChannelResult(new StatusCodeResult(401), ResultType.Unauthorized);
    /// <summary>
    /// A missing channel is returned as 404 with the error DTO as its body.
    /// </summary>
    public static UpdateMediaChannelResult MediaChannelNotFound(ErrorResponseDto result) =>
        new UpdateMediaChannelResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.MediaChannelNotFound);
    public static UpdateMediaChannelResult InternalServerError => new UpdateMediaChannelResult(new StatusCodeResult(500), ResultType.InternalServerError);
    public static UpdateMediaChannelResult TheServiceIsNotAvailable(ErrorResponseDto result) =>
        new UpdateMediaChannelResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Lets controller helpers convert implicitly, tagged Special.
    /// </summary>
    public static implicit operator UpdateMediaChannelResult(ActionResult result) =>
        new UpdateMediaChannelResult(result);

    /// <summary>
    /// Only the wrapped result writes the response, and a null inner result throws here.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);

    public enum ResultType
    {
        Special = 0,

        // Positive results:
        Updated = 1,

        // Negative results:
        BadRequest = -2,
        Unauthorized = -3,
        MediaChannelNotFound = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6,
    }
}
