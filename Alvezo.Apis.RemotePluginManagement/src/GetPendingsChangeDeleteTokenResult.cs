using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

/// <summary>
/// Value returned by <see cref="RemotePluginManagementService.GetPendingsChangeDeleteToken"/>.
/// 
/// Represents one of the following outcomes defined in the documentation.
/// See each static property documentation to know which outcomes are encoded.
/// </summary>
public class GetPendingsChangeDeleteTokenResult : IActionResult
{
    private readonly IActionResult _result;
    public IActionResult ActualResult => _result;

    private readonly ResultType _type;
    public ResultType Type => _type;

    /// <summary>
    /// Only GeneratedDeleteToken is positive, so it is the only outcome that reports success.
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
        GeneratedDeleteToken = 1,

        InternalServerError = -2,

        /// <summary>
        /// A service-unavailable outcome carries an ErrorResponseDto body and is sent with status
        /// 503.
        /// </summary>
        TheServiceIsNotAvailable = -3,
    }

    /// <summary>
    /// Wrapping an arbitrary result tags it Special, which IsSuccess treats as failure.
    /// </summary>
    public GetPendingsChangeDeleteTokenResult(IActionResult result)
        : this(result, ResultType.Special)
    { }

    private GetPendingsChangeDeleteTokenResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    public static implicit operator GetPendingsChangeDeleteTokenResult(GetPendingsChangeDeleteToken200ResponseDto result)
    {
        return new GetPendingsChangeDeleteTokenResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.GeneratedDeleteToken);
    }

    /// <summary>
    /// Any ErrorResponseDto returned from the action maps to 503 unavailable; a 500 with a body
    /// needs another path, since InternalServerError has no body.
    /// </summary>
    public static implicit operator GetPendingsChangeDeleteTokenResult(ErrorResponseDto result)
    {
        return new GetPendingsChangeDeleteTokenResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    }

    public static GetPendingsChangeDeleteTokenResult GeneratedDeleteToken(GetPendingsChangeDeleteToken200ResponseDto result)
    {
        return new GetPendingsChangeDeleteTokenResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.GeneratedDeleteToken);
    }

    public static GetPendingsChangeDeleteTokenResult InternalServerError
        => new GetPendingsChangeDeleteTokenResult(new StatusCodeResult(500), ResultType.InternalServerError);

    public static GetPendingsChangeDeleteTokenResult TheServiceIsNotAvailable(ErrorResponseDto result)
    {
        return new GetPendingsChangeDeleteTokenResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    }

    /// <summary>
    /// An ActionResult returned directly is kept as is but typed Special.
    /// </summary>
    public static implicit operator GetPendingsChangeDeleteTokenResult(ActionResult result)
    {
        return new GetPendingsChangeDeleteTokenResult(result);
    }

    #region IActionResult implementation

    /// <summary>
    /// Response output comes entirely from the wrapped result.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }

    #endregion IActionResult implementation
}
