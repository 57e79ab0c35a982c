#nullable enable
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
namespace Alvezo.Apis.SelrolixActionMapping {

/// <summary>
/// Type used as return type for the operation 'GetEventMappings' defined in the API.
/// </summary>
public class GetEventMappingsResult : IActionResult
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
    /// The sign carries the outcome: IsSuccess is true only above zero. That makes OK the only
    /// success and keeps every failure negative. Any added member has to follow the same sign rule.
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// Results wrapped through the public constructor or the ActionResult conversion get zero.
        /// They report IsSuccess false whatever status the wrapped result sends.
        /// </summary>
        Special = 0,
        OK = 1,
        /// <summary>
        /// The numbers are not HTTP codes. BadRequest sends 400, Unauthorized 401 and
        /// InternalServerError 500, all without a body.
        /// </summary>
        BadRequest = -2,
        Unauthorized = -3,
        InternalServerError = -4,
        /// <summary>
        /// Sends 503 with an ErrorResponse body. Because the implicit conversion from ErrorResponse
        /// also yields this member, returning an ErrorResponse from the action always produces a
        /// 503.
        /// </summary>
        TheServiceIsNotAvailable = -5,
    }

    /// <summary>
    /// Only the private constructor writes this. It therefore always agrees with the status code of
    /// the wrapped result built by the factories.
    /// </summary>
    private readonly ResultType _type;

    /// <summary>
    /// Current result enum for the operation 'GetEventMappings'.
    /// </summary>
    /// <value>Type: ResultType</value>        
    public ResultType Type => _type;

    /// <summary>
    /// Returns if the status is success or not (true / false).
    /// </summary>
    /// <value>Type: bool</value>        
    public bool IsSuccess => (int) _type > 0;

    /// <summary>
    /// Operation GetEventMappings defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    public GetEventMappingsResult(IActionResult result) : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Operation GetEventMappings defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    /// <param name="type">Type: ResultType</param>        
    private GetEventMappingsResult(IActionResult result, ResultType type)
    {
        // Stored without a null check. A null result only fails once ExecuteResultAsync forwards
        // to it.
        _result = result;
        _type = type;
    }

    /// <summary>
    /// Implicit creation of API responses from specific return type.
    /// When returning an object of this type from an API controller, the response is automatically populated based on the specific values set.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static implicit operator GetEventMappingsResult(List<EventMapping> result) => new GetEventMappingsResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);

    /// <summary>
    /// Implicit creation of API responses from specific return type.
    /// When returning an object of this type from an API controller, the response is automatically populated based on the specific values set.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static implicit operator GetEventMappingsResult(ErrorResponse result) => new GetEventMappingsResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);


    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static GetEventMappingsResult OK(List<EventMapping> result) => new GetEventMappingsResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);

    /// <summary>
    /// Creates an empty API response for the 400 status code.
    /// </summary>
    public static GetEventMappingsResult BadRequest => new GetEventMappingsResult(new StatusCodeResult(400), ResultType.BadRequest);

    /// <summary>
    /// Creates an empty API response for the 401 status code.
    /// </summary>
    public static GetEventMappingsResult Unauthorized => new GetEventMappingsResult(new StatusCodeResult(401), ResultType.Unauthorized);

    /// <summary>
    /// Creates an empty API response for the 500 status code.
    /// </summary>
    public static GetEventMappingsResult InternalServerError => new GetEventMappingsResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static GetEventMappingsResult TheServiceIsNotAvailable(ErrorResponse result) => new GetEventMappingsResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Implicit conversion operator from an actual action.
    /// </summary>        
    public static implicit operator GetEventMappingsResult(ActionResult result) => new GetEventMappingsResult(result);

    /// <summary>
    /// Executes the action result.
    /// </summary>
    /// <param name="context">Type: Microsoft.AspNetCore.Mvc.ActionContext</param>        
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);
}
}
