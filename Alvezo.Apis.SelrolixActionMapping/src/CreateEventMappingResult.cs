#nullable enable
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
namespace Alvezo.Apis.SelrolixActionMapping {
/// <summary>
/// Type used as return type for the operation 'CreateEventMapping' defined in the API.
/// </summary>
public class CreateEventMappingResult : IActionResult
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
    /// Only OK is above zero, and IsSuccess relies on that sign. The numbers differ between result
    /// classes: -4 is InternalServerError in GetSelroLixActionsResult but NotFound here. Compare
    /// members by name, not by integer.
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// The public constructor and the ActionResult conversion use zero. IsSuccess stays false
        /// for these even if the wrapped result sends a 200.
        /// </summary>
        Special = 0,
        /// <summary>
        /// Success sends 200 with the EventMapping as body. This class has no factory for another
        /// success status.
        /// </summary>
        OK = 1,
        BadRequest = -2,
        Unauthorized = -3,
        /// <summary>
        /// Sends 404 with an ErrorResponse body. This class has no implicit conversion from
        /// ErrorResponse, so NotFound and the 503 case are reached only through their named
        /// factories.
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
    /// Current result enum for the operation 'CreateEventMapping'.
    /// </summary>
    /// <value>Type: ResultType</value>        
    public ResultType Type => _type;

    /// <summary>
    /// Returns if the status is success or not (true / false).
    /// </summary>
    /// <value>Type: bool</value>        
    public bool IsSuccess => (int) _type > 0;

    /// <summary>
    /// Operation CreateEventMapping defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    public CreateEventMappingResult(IActionResult result) : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Operation CreateEventMapping defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    /// <param name="type">Type: ResultType</param>        
    private CreateEventMappingResult(IActionResult result, ResultType type)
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
    public static implicit operator CreateEventMappingResult(EventMapping result) => new CreateEventMappingResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);


    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static CreateEventMappingResult OK(EventMapping result) => new CreateEventMappingResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);

    /// <summary>
    /// Creates an empty API response for the 400 status code.
    /// </summary>
    public static CreateEventMappingResult BadRequest => new CreateEventMappingResult(new StatusCodeResult(400), ResultType.BadRequest);

    /// <summary>
    /// Creates an empty API response for the 401 status code.
    /// </summary>
    public static CreateEventMappingResult Unauthorized => new CreateEventMappingResult(new StatusCodeResult(401), ResultType.Unauthorized);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static CreateEventMappingResult NotFound(ErrorResponse result) => new CreateEventMappingResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.NotFound);

    /// <summary>
    /// Creates an empty API response for the 500 status code.
    /// </summary>
    public static CreateEventMappingResult InternalServerError => new CreateEventMappingResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static CreateEventMappingResult TheServiceIsNotAvailable(ErrorResponse result) => new CreateEventMappingResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Implicit conversion operator from an actual action.
    /// </summary>        
    public static implicit operator CreateEventMappingResult(ActionResult result) => new CreateEventMappingResult(result);

    /// <summary>
    /// Executes the action result.
    /// </summary>
    /// <param name="context">Type: Microsoft.AspNetCore.Mvc.ActionContext</param>        
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);
}
}
