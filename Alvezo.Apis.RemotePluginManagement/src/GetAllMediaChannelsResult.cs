/*
 * Pairs the response that lists all media channels with a ResultType tag. Returning a list or an
 * error DTO from an action converts it implicitly into a tagged ObjectResult, while the static
 * members cover body-less failures. ExecuteResultAsync lets the wrapped result write the response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

public class GetAllMediaChannelsResult : IActionResult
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
        // Only OK (1) is above zero, so only a list response reports success.
        get => (int)_type > 0;
    }

    /// <summary>
    /// Results wrapped here are tagged Special and give IsSuccess false, even when they carry a
    /// 200.
    /// </summary>
    public GetAllMediaChannelsResult(IActionResult result)
        : this(result, ResultType.Special)
    {
    }

    private GetAllMediaChannelsResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// A returned list becomes a 200 ObjectResult tagged OK, and an empty list is still OK.
    /// </summary>
    public static implicit operator GetAllMediaChannelsResult(List<MediaChannelDto> result) =>
        new GetAllMediaChannelsResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    /// <summary>
    /// Any ErrorResponseDto returned from an action is sent as 503, so this conversion cannot
    /// express other error statuses.
    /// </summary>
    public static implicit operator GetAllMediaChannelsResult(ErrorResponseDto result) =>
        new GetAllMediaChannelsResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    public static GetAllMediaChannelsResult OK(List<MediaChannelDto> result) =>
        new GetAllMediaChannelsResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    /// <summary>
    /// Each read builds a new instance whose response has only a status code.
    /// </summary>
    public static GetAllMediaChannelsResult BadRequest => new GetAllMediaChannelsResult(new StatusCodeResult(400), ResultType.BadRequest);
    public static GetAllMediaChannelsResult Unauthorized => new GetAllMediaChannelsResult(new StatusCodeResult(401), ResultType.Unauthorized);
    public static GetAllMediaChannelsResult InternalServerError => new GetAllMediaChannelsResult(new StatusCodeResult(500), ResultType.InternalServerError);
    public static GetAllMediaChannelsResult TheServiceIsNotAvailable(ErrorResponseDto result) =>
        new GetAllMediaChannelsResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Lets controller helpers convert implicitly, tagged Special.
    /// </summary>
    public static implicit operator GetAllMediaChannelsResult(ActionResult result) =>
        new GetAllMediaChannelsResult(result);

    /// <summary>
    /// Sending depends only on the wrapped result.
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
        /// <summary>
        /// With no not-found case, the numbering stops at -5, so InternalServerError is -4 here but
        /// -5 in the sibling types; compare tags by name rather than by number across types.
        /// </summary>
        InternalServerError = -4,
        TheServiceIsNotAvailable = -5,
    }
}
