using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

/// <summary>
/// Value returned by <see cref="RemotePluginManagementService.HasPendingChanges"/>.
/// 
/// Represents one of the following outcomes defined in the documentation.
/// See each static property documentation to know which outcomes are encoded.
/// </summary>
public class HasPendingChangesResult : IActionResult
{
    private readonly IActionResult _result;
    public IActionResult ActualResult => _result;

    private readonly ResultType _type;
    public ResultType Type => _type;

    /// <summary>
    /// Only OK is positive, so only it reports success; Special and all errors report failure.
    /// </summary>
    public bool IsSuccess => _type > 0;

    public enum ResultType
    {
        /// <summary>
        /// Special value that can be used for initialization to test if it was set to a meaningfull value.
        /// </summary>
        Special,

        /// <summary>
        /// Corresponds to response code '200 Successful operation'.
        /// </summary>
        OK = 1,

        BadRequest = -2,

        Unauthorized = -3,

        InternalServerError = -4,

        /// <summary>
        /// The only error with a body; it is sent as 503.
        /// </summary>
        TheServiceIsNotAvailable = -5,
    }

    /// <summary>
    /// Wrapping any result this way tags it Special, so IsSuccess is false regardless of its
    /// status.
    /// </summary>
    public HasPendingChangesResult(IActionResult result)
        : this(result, ResultType.Special)
    { }

    private HasPendingChangesResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Returning the response DTO from the action sends it with status 200 tagged OK.
    /// </summary>
    public static implicit operator HasPendingChangesResult(HasPendingChanges200ResponseDto result)
    {
        return new HasPendingChangesResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    }

    /// <summary>
    /// Any ErrorResponseDto converts to the 503 outcome, since no other error here carries a body.
    /// </summary>
    public static implicit operator HasPendingChangesResult(ErrorResponseDto result)
    {
        return new HasPendingChangesResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    }

    /// <summary>
    /// Does not convert to <see cref="HasPendingChangesResult"/> so you can return something else (like in the
    /// response of the operation).
    /// 
    /// Corresponds to response code '200 Successful operation'.
    /// </summary>
    public static HasPendingChangesResult OK(HasPendingChanges200ResponseDto result)
    {
        return new HasPendingChangesResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    }

    public static HasPendingChangesResult BadRequest
        => new HasPendingChangesResult(new StatusCodeResult(400), ResultType.BadRequest);

    public static HasPendingChangesResult Unauthorized
        => new HasPendingChangesResult(new StatusCodeResult(401), ResultType.Unauthorized);

    public static HasPendingChangesResult InternalServerError
        => new HasPendingChangesResult(new StatusCodeResult(500), ResultType.InternalServerError);

    public static HasPendingChangesResult TheServiceIsNotAvailable(ErrorResponseDto result)
    {
        return new HasPendingChangesResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    }

    /// <summary>
    /// Raw ActionResults pass through typed Special, hiding their real outcome from Type checks.
    /// </summary>
    public static implicit operator HasPendingChangesResult(ActionResult result)
    {
        return new HasPendingChangesResult(result);
    }

    #region IActionResult implementation

    /// <summary>
    /// Output, status included, comes from the wrapped result.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }

    #endregion IActionResult implementation
}
