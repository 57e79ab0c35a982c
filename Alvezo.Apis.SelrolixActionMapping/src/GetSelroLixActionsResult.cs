#nullable enable
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
namespace Alvezo.Apis.SelrolixActionMapping {

/// <summary>
/// Type used as return type for the operation 'GetSelroLixActions' defined in the API.
/// </summary>
public class GetSelroLixActionsResult : IActionResult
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
    /// Values encode the outcome by sign. IsSuccess counts only values above zero, so OK is the
    /// only success and every failure is negative. A new success kind must be positive and a new
    /// failure negative, or IsSuccess will misreport it.
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// The public constructor and the ActionResult conversion use zero. IsSuccess is false for
        /// such results even when the wrapped result carries a 200.
        /// </summary>
        Special = 0,
        OK = 1,
        /// <summary>
        /// These numbers are not HTTP codes. BadRequest sends 400, Unauthorized 401 and
        /// InternalServerError 500, each with an empty body.
        /// </summary>
        BadRequest = -2,
        Unauthorized = -3,
        InternalServerError = -4,
        /// <summary>
        /// Sends 503 with an ErrorResponse body. The implicit conversion from ErrorResponse also
        /// lands here, so an ErrorResponse returned directly from the action always becomes a 503.
        /// </summary>
        TheServiceIsNotAvailable = -5,
    }

    /// <summary>
    /// Only the private constructor sets this, so it always matches the status code picked by the
    /// factory or conversion that built the instance.
    /// </summary>
    private readonly ResultType _type;

    /// <summary>
    /// Current result enum for the operation 'GetSelroLixActions'.
    /// </summary>
    /// <value>Type: ResultType</value>        
    public ResultType Type => _type;

    /// <summary>
    /// Returns if the status is success or not (true / false).
    /// </summary>
    /// <value>Type: bool</value>        
    public bool IsSuccess => (int) _type > 0;

    /// <summary>
    /// Operation GetSelroLixActions defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    public GetSelroLixActionsResult(IActionResult result) : this(result, ResultType.Special)
    {
    }

    /// <summary>
    /// Operation GetSelroLixActions defines a 'special' return type, that cannot be set by using this methods.
    /// You should use the returned object directly.
    /// </summary>
    /// <param name="result">Type: IActionResult</param>        
    /// <param name="type">Type: ResultType</param>        
    private GetSelroLixActionsResult(IActionResult result, ResultType type)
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
    public static implicit operator GetSelroLixActionsResult(List<SelroLixAction> result) => new GetSelroLixActionsResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);

    /// <summary>
    /// Implicit creation of API responses from specific return type.
    /// When returning an object of this type from an API controller, the response is automatically populated based on the specific values set.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static implicit operator GetSelroLixActionsResult(ErrorResponse result) => new GetSelroLixActionsResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);


    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static GetSelroLixActionsResult OK(List<SelroLixAction> result) => new GetSelroLixActionsResult(new ObjectResult(result) { StatusCode = 200 }, ResultType.OK);

    /// <summary>
    /// Creates an empty API response for the 400 status code.
    /// </summary>
    public static GetSelroLixActionsResult BadRequest => new GetSelroLixActionsResult(new StatusCodeResult(400), ResultType.BadRequest);

    /// <summary>
    /// Creates an empty API response for the 401 status code.
    /// </summary>
    public static GetSelroLixActionsResult Unauthorized => new GetSelroLixActionsResult(new StatusCodeResult(401), ResultType.Unauthorized);

    /// <summary>
    /// Creates an empty API response for the 500 status code.
    /// </summary>
    public static GetSelroLixActionsResult InternalServerError => new GetSelroLixActionsResult(new StatusCodeResult(500), ResultType.InternalServerError);

    /// <summary>
    /// Creates an API response from specific return type.
    /// </summary>
    /// <param name="result">The specific answer for this operation.</param>        
    public static GetSelroLixActionsResult TheServiceIsNotAvailable(ErrorResponse result) => new GetSelroLixActionsResult(new ObjectResult(result) { StatusCode = 503 }, ResultType.TheServiceIsNotAvailable);

    /// <summary>
    /// Implicit conversion operator from an actual action.
    /// </summary>        
    public static implicit operator GetSelroLixActionsResult(ActionResult result) => new GetSelroLixActionsResult(result);

    /// <summary>
    /// Executes the action result.
    /// </summary>
    /// <param name="context">Type: Microsoft.AspNetCore.Mvc.ActionContext</param>        
    public Task ExecuteResultAsync(ActionContext context) => _result.ExecuteResultAsync(context);
}
}
