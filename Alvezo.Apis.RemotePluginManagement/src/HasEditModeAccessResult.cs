using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

/// <summary>
/// Value returned by <see cref="RemotePluginManagementService.HasEditModeAccess"/>.
/// 
/// Represents one of the following outcomes defined in the documentation.
/// See each static property documentation to know which outcomes are encoded.
/// </summary>
public class HasEditModeAccessResult : IActionResult
{
    private readonly IActionResult _result;
    public IActionResult ActualResult => _result;

    private readonly ResultType _type;
    public ResultType Type => _type;

    /// <summary>
    /// Only OK is above zero, so only it counts as success.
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

        /// <summary>
        /// Unauthorized is sent as a bare 401 with no body.
        /// </summary>
        Unauthorized = -2,

        InternalServerError = -3,
    }

    /// <summary>
    /// Wrapped results are Special, which IsSuccess reports as failure.
    /// </summary>
    public HasEditModeAccessResult(IActionResult result)
        : this(result, ResultType.Special)
    { }

    private HasEditModeAccessResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// A bare bool is the whole 200 body; both true and false are success, so an access denial
    /// through here still reads as OK.
    /// </summary>
    public static implicit operator HasEditModeAccessResult(bool result)
    {
        return new HasEditModeAccessResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    }

    /// <summary>
    /// Does not convert to <see cref="HasEditModeAccessResult"/> so you can return something else (like in the
    /// response of the operation).
    /// 
    /// Corresponds to response code '200 Successful operation'.
    /// </summary>
    public static HasEditModeAccessResult OK(bool result)
    {
        return new HasEditModeAccessResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    }

    public static HasEditModeAccessResult Unauthorized
        => new HasEditModeAccessResult(new StatusCodeResult(401), ResultType.Unauthorized);

    public static HasEditModeAccessResult InternalServerError
        => new HasEditModeAccessResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Any ActionResult is wrapped untyped as Special.
    /// </summary>
    public static implicit operator HasEditModeAccessResult(ActionResult result)
    {
        return new HasEditModeAccessResult(result);
    }

    #region IActionResult implementation

    /// <summary>
    /// The wrapped result writes the response.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }

    #endregion IActionResult implementation
}
