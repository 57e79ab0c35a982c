/*
 * Pairs the response to updating media channels in bulk with a ResultType tag. Implicit
 * conversions let an action return a list, a bulk error DTO or an ErrorResponseDto directly, and
 * each is mapped to a fixed status code and tag. The static members build the same results by
 * name, and ExecuteResultAsync passes the request to the wrapped result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class UpdateMediaChannelBulkResult : IActionResult
{
    /// <summary>
    /// The response actually sent; _type records the outcome beside it.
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
        // Only Updated (1) is above zero, so a partial update tagged NotAllMediaChannelsUpdated
        // (-4) reports false.
        get => (int)_type > 0;
    }

    /// <summary>
    /// Wraps a result as Special, which is neither success nor a named failure, so IsSuccess is
    /// false.
    /// </summary>
    public UpdateMediaChannelBulkResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Private, so the pairing of status code and tag is decided only by the members of this type.
    /// </summary>
    private UpdateMediaChannelBulkResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Successful updates answer 200, not 201, with the updated list as the body.
    /// </summary>
    public static implicit operator UpdateMediaChannelBulkResult(List<MediaChannelDto> result) =>
        new UpdateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.Updated);
    /// <summary>
    /// A bulk error DTO becomes a 409 tagged NotAllMediaChannelsUpdated, matching the named factory
    /// below.
    /// </summary>
    public static implicit operator UpdateMediaChannelBulkResult(MediaChannelBulkErrorResponseDto result) =>
        new UpdateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.NotAllMediaChannelsUpdated);
    /// <summary>
    /// Any ErrorResponseDto returned implicitly is sent as 503.
    /// </summary>
    public static implicit operator UpdateMediaChannelBulkResult(ErrorResponseDto result) =>
        new UpdateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    public static UpdateMediaChannelBulkResult Updated(List<MediaChannelDto> result) =>
        new UpdateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.Updated);
    /// <summary>
    /// Each read of these properties builds a new instance with a body-less status code.
    /// </summary>
    public static UpdateMediaChannelBulkResult BadRequest => new UpdateMediaChannelBulkResult(new StatusCodeResult(400), ResultType.BadRequest);
    public static UpdateMediaChannelBulkResult Unauthorized => new UpdateMediaChannelBulkResult(new StatusCodeResult(401), ResultType.Unauthorized);
    public static UpdateMediaChannelBulkResult NotAllMediaChannelsUpdated(MediaChannelBulkErrorResponseDto result) =>
        new UpdateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.NotAllMediaChannelsUpdated);
    public static UpdateMediaChannelBulkResult InternalServerError => new UpdateMediaChannelBulkResult(new StatusCodeResult(500), ResultType.InternalServerError);
    public static UpdateMediaChannelBulkResult TheServiceIsNotAvailable(ErrorResponseDto result) =>
        new UpdateMediaChannelBulkResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Controller helpers such as Ok() convert here and keep their status, but are tagged Special.
    /// </summary>
    public static implicit operator UpdateMediaChannelBulkResult(ActionResult result) =>
        new UpdateMediaChannelBulkResult(result);

    /// <summary>
    /// The tag is not consulted here; the wrapped result writes the status and body.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);

    public enum ResultType
    {
        /// <summary>
        /// -1 is left unassigned.
        /// </summary>
        Special = 0,

        // Positive results:
        Updated = 1,

        // Negative results:
        BadRequest = -2,
        Unauthorized = -3,
        NotAllMediaChannelsUpdated = -4,
        InternalServerError = -5,
        TheServiceIsNotAvailable = -6,
    }
}
