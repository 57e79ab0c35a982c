#nullable enable
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
namespace Alvezo.Apis.SelrolixActionMapping {
/// <summary>
/// Type used as return type for the operation 'DeleteEventMappings' defined in the API.
/// </summary>
public class DeleteEventMappingsResult : IActionResult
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
    /// IsSuccess counts only values above zero, so OK is the sole success and every failure is
    /// negative. An added member must keep that sign rule.
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// Wrapped results from the public constructor or the ActionResult conversion use zero.
        /// They report IsSuccess false even when they send a 200.
        /// </summary>
        Special = 0,
        /// <summary>
        /// Sends a bare 200 with no body. This is the only success response this class offers.
        /// </summary>
        OK = 1,
        /// <summary>
        /// Unlike the read operations, BadRequest here sends its 400 with an ErrorResponse body.
        /// </summary>
        BadRequest = -2,
        Unauthorized = -3,
        /// <summary>
        /// Sends 404 with an ErrorResponse body. No implicit conversion from any payload exists
        /// here, so every response except a wrapped ActionResult needs a named factory.
        /// </summary>
        NotFound = -4,
        InternalServerError = -5,
        /// <summary>
        /// Sends 503 with an ErrorResponse body.
        /// </summary>
        TheServiceIsNotAvailable = -6,
    }

    /// <summary>
    /// Only the private constructor writes this, so it always agrees with the factory's status.
    /// </summary>
    private readonly ResultType _type;

    /// <summary>
    /// Current result enum for the operation 'DeleteEventMappings'.
    /// </summary>
    /// <value>Type: ResultType</value>        
    public ResultType Type => _type;

    /// <summary>
    /// Returns if the status is success or not (true / false).
    /// </summary>
    /// <value>Type: bool</value>        
    public bool IsSuccess => (int) _type > 0;

    /// <summary>
    /// Operation DeleteEventMappings defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    public DeleteEventMappingsResult(IActionResult result) : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Operation DeleteEventMappings defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    /// <param name="type">Type: ResultType</param>        
    private DeleteEventMappingsResult(IActionResult result, ResultType type)
    {
        // There is no null check here. A null result fails only when ExecuteResultAsync forwards
        // to it.
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Creates an empty API response for the 200 status code.
    /// </summary>
    public static DeleteEventMappingsResult OK => new DeleteEventMappingsResult(new StatusCodeResult(200), ResultType.OK);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static DeleteEventMappingsResult BadRequest(ErrorResponse result) => new DeleteEventMappingsResult(new ObjectResult(result) { StatusCode = 400 }, ResultType.BadRequest);

    /// <summary>
    /// Creates an empty API response for the 401 status code.
    /// </summary>
    public static DeleteEventMappingsResult Unauthorized => new DeleteEventMappingsResult(new StatusCodeResult(401), ResultType.Unauthorized);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static DeleteEventMappingsResult NotFound(ErrorResponse result) => new DeleteEventMappingsResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.NotFound);

    /// <summary>
    /// Creates an empty API response for the 500 status code.
    /// </summary>
    public static DeleteEventMappingsResult InternalServerError => new DeleteEventMappingsResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static DeleteEventMappingsResult TheServiceIsNotAvailable(ErrorResponse result) => new DeleteEventMappingsResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Implicit conversion operator from an actual action.
    /// </summary>        
    public static implicit operator DeleteEventMappingsResult(ActionResult result) => new DeleteEventMappingsResult(result);

    /// <summary>
    /// Executes the action result.
    /// </summary>
    /// <param name="context">Type: Microsoft.AspNetCore.Mvc.ActionContext</param>        
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);
}
}
