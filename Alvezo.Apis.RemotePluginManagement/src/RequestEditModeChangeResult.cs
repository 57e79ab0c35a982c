using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

/// <summary>
/// Value returned by <see cref="RemotePluginManagementService.RequestEditModeChange"/>.
/// 
/// Represents one of the following outcomes defined in the documentation.
/// See each static property documentation to know which outcomes are encoded.
/// </summary>
public class RequestEditModeChangeResult : IActionResult
{
    private readonly IActionResult _result;
    public IActionResult ActualResult => _result;

    private readonly ResultType _type;
    public ResultType Type => _type;

    /// <summary>
    /// Only Updated is positive, so only it reports success.
    /// </summary>
    public bool IsSuccess => _type > 0;

    public enum ResultType
    {
        /// <summary>
        /// Special value that can be used for initialization to test if it was set to a meaningfull value.
        /// </summary>
        Special,

        /// <summary>
        /// Corresponds to response code '204 Successfully'.
        /// </summary>
        Updated = 1,

        /// <summary>
        /// The user has no access to change the mode.
        /// </summary>
        Unauthorized = -2,

        /// <summary>
        /// The setup file is in use and inaccessible.
        /// </summary>
        SetupIsInUse = -3,

        InternalServerError = -4,
    }

    /// <summary>
    /// Wrapping any result this way tags it Special, so IsSuccess is false.
    /// </summary>
    public RequestEditModeChangeResult(IActionResult result)
        : this(result, ResultType.Special)
    { }

    private RequestEditModeChangeResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Any ErrorResponseDto returned from the action maps to the 409 setup-in-use outcome, the only
    /// one here with a body.
    /// </summary>
    public static implicit operator RequestEditModeChangeResult(ErrorResponseDto result)
    {
        return new RequestEditModeChangeResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.SetupIsInUse);
    }

    /// <summary>
    /// A successful change sends 204 with no body.
    /// </summary>
    public static RequestEditModeChangeResult Updated => new RequestEditModeChangeResult(new StatusCodeResult(204), ResultType.Updated);

    public static RequestEditModeChangeResult Unauthorized => new RequestEditModeChangeResult(new StatusCodeResult(401), ResultType.Unauthorized);

    /// <summary>
    /// Corresponds to response code '409 If you try to request edit mode when the setup file is in use and
    /// inaccessible.'.
    /// </summary>
    public static RequestEditModeChangeResult SetupIsInUse(ErrorResponseDto result)
    {
        return new RequestEditModeChangeResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.SetupIsInUse);
    }

    public static RequestEditModeChangeResult InternalServerError
        => new RequestEditModeChangeResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Other ActionResults are wrapped typed Special, whatever status they send.
    /// </summary>
    public static implicit operator RequestEditModeChangeResult(ActionResult result)
    {
        return new RequestEditModeChangeResult(result);
    }

    #region IActionResult implementation

    /// <summary>
    /// The response is written by the wrapped result, not from Type.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }

    #endregion IActionResult implementation
}
