/*
 * Pairs the ASP.NET Core response for creating media channels in bulk with a ResultType tag, so a
 * caller can both send the response and check the outcome. The factory members and implicit
 * conversions each build the inner result with a fixed status code and a matching tag.
 * ExecuteResultAsync hands the request to that inner result, and the sign of the tag alone decides
 * IsSuccess.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class CreateMediaChannelBulkResult : IActionResult
{
    /// <summary>
    /// The response that is actually written; the tag in _type is stored beside it and is never
    /// read from it.
    /// </summary>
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
        // Only tags above zero count as success, so Created (1) gives true, while Special (0) and
        // every negative tag give false, whatever status the inner result carries.
        get => (int)_type > 0;
    }

    /// <summary>
    /// Tags any result as Special, so IsSuccess is false even for a 2xx response such as one built
    /// by Ok().
    /// </summary>
    public CreateMediaChannelBulkResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Private, so only the members below can pair a status code with a non-Special tag.
    /// </summary>
    private CreateMediaChannelBulkResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Lets an action return a DTO directly: a list becomes a 201 ObjectResult tagged Created, a
    /// bulk error DTO a 409 tagged NotAllMediaChannelsCreated, and an ErrorResponseDto a 503.
    /// </summary>
    public static implicit operator CreateMediaChannelBulkResult(List<MediaChannelDto> result) =>
        new CreateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 201 }, ResultType.Created);
    public static implicit operator CreateMediaChannelBulkResult(MediaChannelBulkErrorResponseDto result) =>
        new CreateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.NotAllMediaChannelsCreated);
    public static implicit operator CreateMediaChannelBulkResult(ErrorResponseDto result) =>
        new CreateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    public static CreateMediaChannelBulkResult Created(List<MediaChannelDto> result) =>
        new CreateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 201 }, ResultType.Created);
    /// <summary>
    /// Each read of these properties builds a new instance, and StatusCodeResult writes the status
    /// code with no body.
    /// </summary>
    public static CreateMediaChannelBulkResult BadRequest => new CreateMediaChannelBulkResult(new StatusCodeResult(400), ResultType.BadRequest);
    public static CreateMediaChannelBulkResult Unauthorized => new CreateMediaChannelBulkResult(new StatusCodeResult(401), ResultType.Unauthorized);
    public static CreateMediaChannelBulkResult NotAllMediaChannelsCreated(MediaChannelBulkErrorResponseDto result) =>
        new CreateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.NotAllMediaChannelsCreated);
    public static CreateMediaChannelBulkResult InternalServerError => new CreateMediaChannelBulkResult(new StatusCodeResult(500), ResultType.InternalServerError);
    public static CreateMediaChannelBulkResult TheServiceIsNotAvailable(ErrorResponseDto result) =>
        new CreateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Covers controller helpers such as NotFound(), whose own status code is kept while the tag
    /// becomes Special.
    /// </summary>
    public static implicit operator CreateMediaChannelBulkResult(ActionResult result) =>
        new CreateMediaChannelBulkResult(result);

    /// <summary>
    /// Delegates wholly to the wrapped result, so the tag never changes the HTTP response, and a
    /// null inner result throws here.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);

    public enum ResultType
    {
        /// <summary>
        /// Zero marks a result whose outcome the tag does not describe, and -1 is not assigned.
        /// </summary>
        Special = 0,

        // Positive results:
        Created = 1,

        // Negative results:
        BadRequest = -2,
        Unauthorized = -3,
        NotAllMediaChannelsCreated = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6,
    }
}
