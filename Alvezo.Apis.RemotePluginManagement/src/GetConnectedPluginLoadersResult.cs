using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

/// <summary>
/// Value returned by <see cref="RemotePluginManagementService.GetConnectedPluginLoaders"/>.
/// 
/// Represents one of the following outcomes defined in the documentation.
/// See each static property documentation to know which outcomes are encoded.
/// </summary>
public class GetConnectedPluginLoadersResult : IActionResult
{
    private readonly IActionResult _result;
    public IActionResult ActualResult => _result;

    private readonly ResultType _type;
    public ResultType Type => _type;

    /// <summary>
    /// Only positive enum values count as success, so Special (0) and every error value, all
    /// negative, report false.
    /// </summary>
    public bool IsSuccess => _type > 0;

    public enum ResultType
    {
        /// <summary>
        /// Special value that can be used for initialization to test if it was set to a meaningfull value.
        /// </summary>
        Special,

        /// <summary>
        /// The success response of the API operation.
        /// 
        /// <para/>
        /// Corresponds to response code '200 Successful operation'.
        /// </summary>
        OK = 1,

        /// <summary>
        /// Error values are negative so the sign check on IsSuccess holds; a new error must stay
        /// below zero.
        /// </summary>
        BadRequest = -2,

        Unauthorized = -3,

        InternalServerError = -4,
    }

    /// <summary>
    /// Wraps any action result as Special, so IsSuccess is false even when the wrapped result
    /// carries a 2xx status.
    /// </summary>
    public GetConnectedPluginLoadersResult(IActionResult result)
        : this(result, ResultType.Special)
    { }

    private GetConnectedPluginLoadersResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Lets an action return the list directly; it is sent with status 200 and tagged OK.
    /// </summary>
    public static implicit operator GetConnectedPluginLoadersResult(List<PluginLoaderDto> result)
    {
        return new GetConnectedPluginLoadersResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    }

    /// <summary>
    /// Does not convert to <see cref="GetConnectedPluginLoadersResult"/> so you can return something else (like in the
    /// response of the operation).
    /// 
    /// Corresponds to response code '200 Successful operation'.
    /// </summary>
    public static GetConnectedPluginLoadersResult OK(List<PluginLoaderDto> result)
    {
        return new GetConnectedPluginLoadersResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    }

    public static GetConnectedPluginLoadersResult BadRequest
        => new GetConnectedPluginLoadersResult(new StatusCodeResult(400), ResultType.BadRequest);

    public static GetConnectedPluginLoadersResult Unauthorized
        => new GetConnectedPluginLoadersResult(new StatusCodeResult(401), ResultType.Unauthorized);

    public static GetConnectedPluginLoadersResult InternalServerError
        => new GetConnectedPluginLoadersResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Any ActionResult returned from the action is wrapped untyped, so Type stays Special whatever
    /// status it sends.
    /// </summary>
    public static implicit operator GetConnectedPluginLoadersResult(ActionResult result)
    {
        return new GetConnectedPluginLoadersResult(result);
    }

    #region IActionResult implementation

    /// <summary>
    /// Execution is delegated to the wrapped result, so the status code and body come from it and
    /// not from Type.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }

    #endregion IActionResult implementation
}
