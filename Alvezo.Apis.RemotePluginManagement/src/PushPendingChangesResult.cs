using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

/// <summary>
/// Value returned by <see cref="RemotePluginManagementService.PushPendingChanges"/>.
/// 
/// Represents one of the following outcomes defined in the documentation.
/// See each static property documentation to know which outcomes are encoded.
/// </summary>
public class PushPendingChangesResult : IActionResult
{
    private readonly IActionResult _result;
    public IActionResult ActualResult => _result;

    private readonly ResultType _type;
    public ResultType Type => _type;

    /// <summary>
    /// Success is a value above zero; only AllPendingChangesSent qualifies.
    /// </summary>
    public bool IsSuccess => _type > 0;

    public enum ResultType
    {
        /// <summary>
        /// Special value that can be used for initialization to test if it was set to a meaningfull value.
        /// </summary>
        Special,

        /// <summary>
        /// Corresponds to response code '204 Successful operation'.
        /// </summary>
        AllPendingChangesSent = 1,

        BadRequest = -2,

        Unauthorized = -3,

        /// <summary>
        /// A setup read failure is sent as 409 and carries an ErrorResponseDto.
        /// </summary>
        FailedToReadSetup = -4,

        InternalServerError = -5,

        TheServiceIsNotAvailable = -6,
    }

    /// <summary>
    /// Results wrapped without a type are Special and never report success.
    /// </summary>
    public PushPendingChangesResult(IActionResult result)
        : this(result, ResultType.Special)
    { }

    private PushPendingChangesResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Sending all changes returns 204 with no body.
    /// </summary>
    public static PushPendingChangesResult AllPendingChangesSent => new PushPendingChangesResult(new StatusCodeResult(204), ResultType.AllPendingChangesSent);

    public static PushPendingChangesResult BadRequest => new PushPendingChangesResult(new StatusCodeResult(400), ResultType.BadRequest);

    public static PushPendingChangesResult Unauthorized => new PushPendingChangesResult(new StatusCodeResult(401), ResultType.Unauthorized);

    public static PushPendingChangesResult FailedToReadSetup(ErrorResponseDto result)
    {
        return new PushPendingChangesResult(new ObjectResult(result) { StatusCode = 409 }, ResultType.FailedToReadSetup);
    }

    public static PushPendingChangesResult InternalServerError
        => new PushPendingChangesResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Unavailable service is sent as 503 with an ErrorResponseDto.
    /// </summary>
    public static PushPendingChangesResult TheServiceIsNotAvailable(ErrorResponseDto result)
    {
        return new PushPendingChangesResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);
    }

    /// <summary>
    /// There is no implicit ErrorResponseDto conversion, because two outcomes share that body type
    /// and the caller must pick 409 or 503.
    /// </summary>
    public static implicit operator PushPendingChangesResult(ActionResult result)
    {
        return new PushPendingChangesResult(result);
    }

    #region IActionResult implementation

    /// <summary>
    /// The wrapped result alone decides what is written to the response.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }

    #endregion IActionResult implementation
}
