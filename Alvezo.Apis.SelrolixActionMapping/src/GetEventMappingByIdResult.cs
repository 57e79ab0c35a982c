#nullable enable
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
namespace Alvezo.Apis.SelrolixActionMapping {
/// <summary>
/// Type used as return type for the operation 'GetEventMappingById' defined in the API.
/// </summary>
public class GetEventMappingByIdResult : IActionResult
{
    /// <summary>
    /// The actual action that the operation should return.
    /// </summary>
    /// <value>Type: IActionResult</value>
    private readonly IActionResult _result;
    
    /// <summary>
    /// Get the actual ActionResult of this result.
    /// </summary>
    /// <value>Type: IActionResult</value>
    public IActionResult ActualResult => _result;

    /// <summary>
    /// The sign decides IsSuccess: only OK is above zero. The integers are not shared across result
    /// classes. For example, -5 is InternalServerError here but TheServiceIsNotAvailable in
    /// GetEventMappingsResult, so compare by member name.
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// Zero marks results from the public constructor or the ActionResult conversion. IsSuccess
        /// is false for them even when they carry a 200.
        /// </summary>
        Special = 0,
        /// <summary>
        /// Sends 200 with the EventMapping as body, either through OK or through the implicit
        /// conversion from EventMapping.
        /// </summary>
        OK = 1,
        BadRequest = -2,
        Unauthorized = -3,
        /// <summary>
        /// Sends 404 with an ErrorResponse body. With no implicit conversion from ErrorResponse in
        /// this class, only the NotFound factory produces it.
        /// </summary>
        NotFound = -4,
        InternalServerError = -5,
        /// <summary>
        /// Sends 503 with an ErrorResponse body.
        /// </summary>
        TheServiceIsNotAvailable = -6,
    }

    /// <summary>
    /// Only the private constructor sets this, so it always matches the status chosen by the
    /// factory that built the instance.
    /// </summary>
    private readonly ResultType _type;

    /// <summary>
    /// Current result enum for the operation 'GetEventMappingById'.
    /// </summary>
    /// <value>Type: ResultType</value>        
    public ResultType Type => _type;

    /// <summary>
    /// Returns if the status is success or not (true / false).
    /// </summary>
    /// <value>Type: bool</value>        
    public bool IsSuccess => (int) _type > 0;

    /// <summary>
    /// Operation GetEventMappingById defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    public GetEventMappingByIdResult(IActionResult result) : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Operation GetEventMappingById defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    /// <param name="type">Type: ResultType</param>        
    private GetEventMappingByIdResult(IActionResult result, ResultType type)
    {
        // Stored without a null check. A null result fails only when ExecuteResultAsync forwards
        // to it.
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Implicit creation of API responses from specific return type.
    /// When returning an object of this type from an API controller, the response is automatically populated based on the specific values set.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static implicit operator GetEventMappingByIdResult(EventMapping result) => new GetEventMappingByIdResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);


    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static GetEventMappingByIdResult OK(EventMapping result) => new GetEventMappingByIdResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);

    /// <summary>
    /// Creates an empty API response for the 400 status code.
    /// </summary>
    public static GetEventMappingByIdResult BadRequest => new GetEventMappingByIdResult(new StatusCodeResult(400), ResultType.BadRequest);

    /// <summary>
    /// Creates an empty API response for the 401 status code.
    /// </summary>
    public static GetEventMappingByIdResult Unauthorized => new GetEventMappingByIdResult(new StatusCodeResult(401), ResultType.Unauthorized);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static GetEventMappingByIdResult NotFound(ErrorResponse result) => new GetEventMappingByIdResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.NotFound);

    /// <summary>
    /// Creates an empty API response for the 500 status code.
    /// </summary>
    public static GetEventMappingByIdResult InternalServerError => new GetEventMappingByIdResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static GetEventMappingByIdResult TheServiceIsNotAvailable(ErrorResponse result) => new GetEventMappingByIdResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Implicit conversion operator from an actual action.
    /// </summary>        
    public static implicit operator GetEventMappingByIdResult(ActionResult result) => new GetEventMappingByIdResult(result);

    /// <summary>
    /// Executes the action result.
    /// </summary>
    /// <param name="context">Type: Microsoft.AspNetCore.Mvc.ActionContext</param>        
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);
}
}
