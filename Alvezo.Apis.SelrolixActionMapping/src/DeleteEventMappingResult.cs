#nullable enable
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
namespace Alvezo.Apis.SelrolixActionMapping {
/// <summary>
/// Type used as return type for the operation 'DeleteEventMapping' defined in the API.
/// </summary>
public class DeleteEventMappingResult : IActionResult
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
    /// Only OK is above zero, and IsSuccess depends on that sign. Failures stay negative, and any
    /// added member must keep this rule for IsSuccess to stay correct.
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// Results wrapped by the public constructor or the ActionResult conversion get zero. They
        /// report IsSuccess false even if they send a 200.
        /// </summary>
        Special = 0,
        /// <summary>
        /// Sends a bare 200 without a body. The caller receives no copy of the removed mapping.
        /// </summary>
        OK = 1,
        /// <summary>
        /// BadRequest sends 400 with an ErrorResponse body, not the empty 400 used by the read
        /// operations.
        /// </summary>
        BadRequest = -2,
        Unauthorized = -3,
        /// <summary>
        /// Sends 404 with an ErrorResponse body. This class has no payload conversions, so it comes
        /// only from the NotFound factory.
        /// </summary>
        NotFound = -4,
        InternalServerError = -5,
        /// <summary>
        /// Sends 503 with an ErrorResponse body.
        /// </summary>
        TheServiceIsNotAvailable = -6,
    }

    /// <summary>
    /// Only the private constructor sets this, so it always matches the factory's status code.
    /// </summary>
    private readonly ResultType _type;

    /// <summary>
    /// Current result enum for the operation 'DeleteEventMapping'.
    /// </summary>
    /// <value>Type: ResultType</value>        
    public ResultType Type => _type;

    /// <summary>
    /// Returns if the status is success or not (true / false).
    /// </summary>
    /// <value>Type: bool</value>        
    public bool IsSuccess => (int) _type > 0;

    /// <summary>
    /// Operation DeleteEventMapping defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    public DeleteEventMappingResult(IActionResult result) : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Operation DeleteEventMapping defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    /// <param name="type">Type: ResultType</param>        
    private DeleteEventMappingResult(IActionResult result, ResultType type)
    {
        // Stored without a null check. A null result fails only when ExecuteResultAsync forwards
        // to it.
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Creates an empty API response for the 200 status code.
    /// </summary>
    public static DeleteEventMappingResult OK => new DeleteEventMappingResult(new StatusCodeResult(200), ResultType.OK);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static DeleteEventMappingResult BadRequest(ErrorResponse result) => new DeleteEventMappingResult(new ObjectResult(result) { StatusCode = 400 }, ResultType.BadRequest);

    /// <summary>
    /// Creates an empty API response for the 401 status code.
    /// </summary>
    public static DeleteEventMappingResult Unauthorized => new DeleteEventMappingResult(new StatusCodeResult(401), ResultType.Unauthorized);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static DeleteEventMappingResult NotFound(ErrorResponse result) => new DeleteEventMappingResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.NotFound);

    /// <summary>
    /// Creates an empty API response for the 500 status code.
    /// </summary>
    public static DeleteEventMappingResult InternalServerError => new DeleteEventMappingResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static DeleteEventMappingResult TheServiceIsNotAvailable(ErrorResponse result) => new DeleteEventMappingResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Implicit conversion operator from an actual action.
    /// </summary>        
    public static implicit operator DeleteEventMappingResult(ActionResult result) => new DeleteEventMappingResult(result);

    /// <summary>
    /// Executes the action result.
    /// </summary>
    /// <param name="context">Type: Microsoft.AspNetCore.Mvc.ActionContext</param>        
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);
}
}
