/*
 * Pairs the response to fetching one media channel with a ResultType tag. Factories and implicit
 * conversions set the status code and the tag together, and ExecuteResultAsync defers to the
 * wrapped result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class GetMediaChannelResult : IActionResult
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
        // For example, OK(dto) is tagged 1 and gives true, while MediaChannelNotFound(error) is
        // tagged -4 and gives false.
        get => (int)_type > 0;
    }

    /// <summary>
    /// Used for untagged results, which get Special and therefore IsSuccess false.
    /// </summary>
    public GetMediaChannelResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private GetMediaChannelResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Returning a MediaChannelDto directly from an action gives a 200 ObjectResult tagged OK.
    /// </summary>
    public static implicit operator GetMediaChannelResult(MediaChannelDto result) =>
        new GetMediaChannelResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    public static GetMediaChannelResult OK(MediaChannelDto result) =>
        new GetMediaChannelResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    /// <summary>
    /// Each read returns a new wrapper around a status code with no body.
    /// </summary>
    public static GetMediaChannelResult BadRequest => new GetMediaChannelResult(new StatusCodeResult(400), ResultType.BadRequest);
    public static GetMediaChannelResult Unauthorized => new GetMediaChannelResult(new StatusCodeResult(401), ResultType.Unauthorized);
    /// <summary>
    /// A missing channel is returned as 404 with the error DTO as its body.
    /// </summary>
    public static GetMediaChannelResult MediaChannelNotFound(ErrorResponseDto result) =>
        new GetMediaChannelResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.MediaChannelNotFound);
    public static GetMediaChannelResult InternalServerError => new GetMediaChannelResult(new StatusCodeResult(500), ResultType.InternalServerError);
    public static GetMediaChannelResult TheServiceIsNotAvailable(ErrorResponseDto result) =>
        new GetMediaChannelResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Helpers such as Forbid() convert here and keep their own status, but are tagged Special.
    /// </summary>
    public static implicit operator GetMediaChannelResult(ActionResult result) =>
        new GetMediaChannelResult(result);

    /// <summary>
    /// The wrapped result alone writes the response.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);

    public enum ResultType
    {
        Special = 0,

        // Positive results:
        OK = 1,

        // Negative results:
        BadRequest = -2,
        Unauthorized = -3,
        MediaChannelNotFound = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6,
    }
}
