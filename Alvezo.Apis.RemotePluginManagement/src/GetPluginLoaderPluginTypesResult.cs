using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Apis.RemotePluginManagement;

/// <summary>
/// Value returned by <see cref="RemotePluginManagementService.GetPluginLoaderPluginTypes"/>.
/// 
/// Represents one of the following outcomes defined in the documentation.
/// See each static property documentation to know which outcomes are encoded.
/// </summary>
public class GetPluginLoaderPluginTypesResult : IActionResult
{
    private readonly IActionResult _result;
    public IActionResult ActualResult => _result;

    private readonly ResultType _type;
    public ResultType Type => _type;

    /// <summary>
    /// Success means a value above zero; only OK qualifies, while Special and the errors never do.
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

        BadRequest = -2,

        Unauthorized = -3,

        /// <summary>
        /// PluginLoaderNotFound is the only error here that carries a body, an ErrorResponseDto
        /// sent with status 404.
        /// </summary>
        PluginLoaderNotFound = -4,

        InternalServerError = -5,
    }

    /// <summary>
    /// Results built this way are tagged Special and report failure, whatever status the wrapped
    /// result sends.
    /// </summary>
    public GetPluginLoaderPluginTypesResult(IActionResult result)
        : this(result, ResultType.Special)
    { }

    private GetPluginLoaderPluginTypesResult(IActionResult result, ResultType type)
    {
        _result = result;
        _type = type;
    }

    public static implicit operator GetPluginLoaderPluginTypesResult(List<PluginTypeDto> result)
    {
        return new GetPluginLoaderPluginTypesResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    }

    /// <summary>
    /// Any ErrorResponseDto returned from the action becomes a 404 not-found result; it cannot
    /// yield another error status through this conversion.
    /// </summary>
    public static implicit operator GetPluginLoaderPluginTypesResult(ErrorResponseDto result)
    {
        return new GetPluginLoaderPluginTypesResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.PluginLoaderNotFound);
    }

    /// <summary>
    /// Does not convert to <see cref="GetPluginLoaderPluginTypesResult"/> so you can return something else (like in the
    /// response of the operation).
    /// 
    /// Corresponds to response code '200 Successful operation'.
    /// </summary>
    public static GetPluginLoaderPluginTypesResult OK(List<PluginTypeDto> result)
    {
        return new GetPluginLoaderPluginTypesResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);
    }

    public static GetPluginLoaderPluginTypesResult BadRequest
        => new GetPluginLoaderPluginTypesResult(new StatusCodeResult(400), ResultType.BadRequest);

    public static GetPluginLoaderPluginTypesResult Unauthorized
        => new GetPluginLoaderPluginTypesResult(new StatusCodeResult(401), ResultType.Unauthorized);

    public static GetPluginLoaderPluginTypesResult PluginLoaderNotFound(ErrorResponseDto result)
    {
        return new GetPluginLoaderPluginTypesResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.PluginLoaderNotFound);
    }

    public static GetPluginLoaderPluginTypesResult InternalServerError
        => new GetPluginLoaderPluginTypesResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Plain ActionResults are wrapped as Special, so callers checking Type will not see their real
    /// outcome.
    /// </summary>
    public static implicit operator GetPluginLoaderPluginTypesResult(ActionResult result)
    {
        return new GetPluginLoaderPluginTypesResult(result);
    }

    #region IActionResult implementation

    /// <summary>
    /// The wrapped result writes the response, so the status sent is the one set when it was built.
    /// </summary>
    public Task ExecuteResultAsync(ActionContext context)
    {
        return _result.ExecuteResultAsync(context);
    }

    #endregion IActionResult implementation
}
