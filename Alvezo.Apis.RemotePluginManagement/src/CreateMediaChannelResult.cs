/*
 * Pairs the response to a single media channel creation with a ResultType tag. Named factories and
 * implicit conversions set both the status code and the tag, and ExecuteResultAsync lets the
 * wrapped result write the response.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class CreateMediaChannelResult : IActionResult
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
        // For example, Created(dto) is tagged 1 and gives true, while SourceNotFound(error) is
        // tagged -4 and gives false.
        get => (int)_type > 0;
    }

    /// <summary>
    /// Used for results whose outcome is not tagged; they get Special, so IsSuccess reports false.
    /// </summary>
    public CreateMediaChannelResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private CreateMediaChannelResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Returning a MediaChannelDto from an action gives the same 201 ObjectResult tagged Created as
    /// calling Created.
    /// </summary>
    public static implicit operator CreateMediaChannelResult(MediaChannelDto result) =>
        new CreateMediaChannelResult(new ObjectResult(result) { StatusCode = 201 }, ResultType.Created);
    public static CreateMediaChannelResult Created(MediaChannelDto result) =>
        new CreateMediaChannelResult(new ObjectResult(result) { StatusCode = 201 }, ResultType.Created);
    /// <summary>
    /// Each property read creates a new wrapper around a body-less status code result.
    /// </summary>
    public static CreateMediaChannelResult BadRequest => new CreateMediaChannelResult(new StatusCodeResult(400), ResultType.BadRequest);
    public static CreateMediaChannelResult Unauthorized => new CreateMediaChannelResult(new StatusCodeResult(401), ResultType.Unauthorized);
    /// <summary>
    /// A missing source is answered with 409 and an error body, not 404.
    /// </summary>
    public static CreateMediaChannelResult SourceNotFound(ErrorResponseDto result) =>
        new CreateMediaChannelResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.SourceNotFound);
    public static CreateMediaChannelResult InternalServerError => new CreateMediaChannelResult(new StatusCodeResult(500), ResultType.InternalServerError);
    public static CreateMediaChannelResult TheServiceIsNotAvailable(ErrorResponseDto result) =>
        new CreateMediaChannelResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Controller helpers such as Conflict() convert here and keep their own status, but are tagged
    /// Special.
    /// </summary>
    public static implicit operator CreateMediaChannelResult(ActionResult result) =>
        new CreateMediaChannelResult(result);

    /// <summary>
    /// Only the wrapped result writes the response, and the tag plays no part.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);

    public enum ResultType
    {
        Special = 0,

        // Positive results:
        Created = 1,

        // Negative results:
        BadRequest = -2,
        Unauthorized = -3,
        SourceNotFound = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6,
    }
}
