using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

/// <summary>
/// Value returned by <see cref="RemotePluginManagementService.ResetAllPendingChanges"/>.
/// 
/// Represents one of the following outcomes defined in the documentation.
/// See each static property documentation to know which outcomes are encoded.
/// </summary>
public class ResetAllPendingChangesResult : IActionResult
{
    private readonly IActionResult _result;
    public IActionResult ActualResult => _result;

    private readonly ResultType _type;
    public ResultType Type => _type;

    /// <summary>
    /// AllPendingChangesReset is the only positive value, so it alone counts as success.
    /// </summary>
    public bool IsSuccess => _type > 0;

    public enum ResultType
    {
        /// <summary>
        /// Special value that can be used for initialization to test if it was set to a meaningfull value.
        /// </summary>
        Special,

        /// <summary>
        /// Corresponds to response code '204 No pending changes remaining'.
        /// </summary>
        AllPendingChangesReset = 1,

        /// <summary>
        /// An invalid token is sent as a bare 400 with no body.
        /// </summary>
        TokenIsInvalid = -2,

        /// <summary>
        /// Failing to read the setup is reported as 409 with an ErrorResponseDto body.
        /// </summary>
        FailedToReadSetup = -3,

        InternalServerError = -4,

        TheServiceIsNotAvailable = -5,
    }

    /// <summary>
    /// Wrapped results are Special and report failure even if they send a 2xx status.
    /// </summary>
    public ResetAllPendingChangesResult(IActionResult result)
        : this(result, ResultType.Special)
    { }

    private ResetAllPendingChangesResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Success sends 204 with no body, so there is no payload conversion here.
    /// </summary>
    public static ResetAllPendingChangesResult AllPendingChangesReset => new ResetAllPendingChangesResult(new StatusCodeResult(204), ResultType.AllPendingChangesReset);

    public static ResetAllPendingChangesResult TokenIsInvalid => new ResetAllPendingChangesResult(new StatusCodeResult(400), ResultType.TokenIsInvalid);

    public static ResetAllPendingChangesResult FailedToReadSetup(ErrorResponseDto result)
    {
        return new ResetAllPendingChangesResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.FailedToReadSetup);
    }

    public static ResetAllPendingChangesResult InternalServerError
        => new ResetAllPendingChangesResult(new StatusCodeResult(500), ResultType.InternalServerError);

    public static ResetAllPendingChangesResult TheServiceIsNotAvailable(ErrorResponseDto result)
    {
        return new ResetAllPendingChangesResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    }

    /// <summary>
    /// Only ActionResult converts implicitly; ErrorResponseDto does not, since both 409 and 503
    /// take that body type.
    /// </summary>
    public static implicit operator ResetAllPendingChangesResult(ActionResult result)
    {
        return new ResetAllPendingChangesResult(result);
    }

    #region IActionResult implementation

    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }

    #endregion IActionResult implementation
}
