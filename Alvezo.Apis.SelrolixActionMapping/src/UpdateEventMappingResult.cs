#nullable enable
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
namespace Alvezo.Apis.SelrolixActionMapping {

/// <summary>
/// Type used as return type for the operation 'UpdateEventMapping' defined in the API.
/// </summary>
public class UpdateEventMappingResult : IActionResult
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
    /// IsSuccess is true only for values above zero, so OK is the only success. Adding
    /// TemplateErrors at -5 moves InternalServerError to -6 and TheServiceIsNotAvailable to -7.
    /// These numbers therefore differ from the other result classes and must be compared by name.
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// The public constructor and the ActionResult conversion use zero. IsSuccess is false for
        /// these regardless of the wrapped status.
        /// </summary>
        Special = 0,
        /// <summary>
        /// Sends 200 with the updated EventMapping as body, through OK or the implicit conversion
        /// from EventMapping.
        /// </summary>
        OK = 1,
        BadRequest = -2,
        Unauthorized = -3,
        /// <summary>
        /// Sends 404 with an ErrorResponse body. It is reached only through the NotFound factory,
        /// since ErrorResponse has no implicit conversion here.
        /// </summary>
        NotFound = -4,
        /// <summary>
        /// Sends 422 with the List&lt;TemplateError&gt; as body. The implicit conversion from
        /// List&lt;TemplateError&gt; also lands here, so returning such a list from the action
        /// always produces a 422 failure. That holds even for an empty list.
        /// </summary>
        TemplateErrors = -5,
        InternalServerError = -6,
        /// <summary>
        /// Sends 503 with an ErrorResponse body.
        /// </summary>
        TheServiceIsNotAvailable = -7,
    }

    /// <summary>
    /// Only the private constructor writes this. It always agrees with the status code of the
    /// factory or conversion used.
    /// </summary>
    private readonly ResultType _type;

    /// <summary>
    /// Current result enum for the operation 'UpdateEventMapping'.
    /// </summary>
    /// <value>Type: ResultType</value>        
    public ResultType Type => _type;

    /// <summary>
    /// Returns if the status is success or not (true / false).
    /// </summary>
    /// <value>Type: bool</value>        
    public bool IsSuccess => (int) _type > 0;

    /// <summary>
    /// Operation UpdateEventMapping defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    public UpdateEventMappingResult(IActionResult result) : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Operation UpdateEventMapping defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    /// <param name="type">Type: ResultType</param>        
    private UpdateEventMappingResult(IActionResult result, ResultType type)
    {
        // There is no null check here. A null result fails only when ExecuteResultAsync forwards
        // to it.
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Implicit creation of API responses from specific return type.
    /// When returning an object of this type from an API controller, the response is automatically populated based on the specific values set.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static implicit operator UpdateEventMappingResult(EventMapping result) => new UpdateEventMappingResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);

    /// <summary>
    /// Implicit creation of API responses from specific return type.
    /// When returning an object of this type from an API controller, the response is automatically populated based on the specific values set.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static implicit operator UpdateEventMappingResult(List<TemplateError> result) => new UpdateEventMappingResult(new ObjectResult(result) { StatusCode = 422 }, ResultType.TemplateErrors);


    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static UpdateEventMappingResult OK(EventMapping result) => new UpdateEventMappingResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);

    /// <summary>
    /// Creates an empty API response for the 400 status code.
    /// </summary>
    public static UpdateEventMappingResult BadRequest => new UpdateEventMappingResult(new StatusCodeResult(400), ResultType.BadRequest);

    /// <summary>
    /// Creates an empty API response for the 401 status code.
    /// </summary>
    public static UpdateEventMappingResult Unauthorized => new UpdateEventMappingResult(new StatusCodeResult(401), ResultType.Unauthorized);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static UpdateEventMappingResult NotFound(ErrorResponse result) => new UpdateEventMappingResult(new ObjectResult(result) { StatusCode = 404 }, ResultType.NotFound);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static UpdateEventMappingResult TemplateErrors(List<TemplateError> result) => new UpdateEventMappingResult(new ObjectResult(result) { StatusCode = 422 }, ResultType.TemplateErrors);

    /// <summary>
    /// Creates an empty API response for the 500 status code.
    /// </summary>
    public static UpdateEventMappingResult InternalServerError => new UpdateEventMappingResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static UpdateEventMappingResult TheServiceIsNotAvailable(ErrorResponse result) => new UpdateEventMappingResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Implicit conversion operator from an actual action.
    /// </summary>        
    public static implicit operator UpdateEventMappingResult(ActionResult result) => new UpdateEventMappingResult(result);

    /// <summary>
    /// Executes the action result.
    /// </summary>
    /// <param name="context">Type: Microsoft.AspNetCore.Mvc.ActionContext</param>        
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);
}
}
