/*
 * Wraps the action result of the extension-schema listing and records whether it is a 200 list
 * result or something else. A list, passed through the implicit conversion or OK, becomes a 200
 * ObjectResult tagged OK. Any other ActionResult is tagged Special. Execution is delegated to the
 * wrapped result.
 */
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alvezo.Apis.MetadataInfo
{
  public class GetExtensionSchemasResult : IActionResult
  {
    private readonly IActionResult _result;
    private readonly ResultType _type;

    public IActionResult ActualResult => _result;
    public ResultType Type => _type;
    /// <summary>
    /// Special is 0, so only OK results count as success.
    /// </summary>
    public bool IsSuccess => _type > 0;

    public GetExtensionSchemasResult(IActionResult result)
      : this(result, ResultType.Special)
    { }

    private GetExtensionSchemasResult(IActionResult result, ResultType type)
    {
      _result = result;
      _type = type;
    }

    public static implicit operator GetExtensionSchemasResult(List<ExtensionInfo> result)
    {
      var asResult = new ObjectResult(result) { StatusCode = 200 };
      return new GetExtensionSchemasResult(asResult, ResultType.OK);
    }

    public static GetExtensionSchemasResult OK(List<ExtensionInfo> result)
    {
      var asResult = new ObjectResult(result) { StatusCode = 200 };
      return new GetExtensionSchemasResult(asResult, ResultType.OK);
    }

    /// <summary>
    /// A result such as NotFound() converts through this operator to Special, so IsSuccess is
    /// false.
    /// </summary>
    public static implicit operator GetExtensionSchemasResult(ActionResult result)
    {
      return new GetExtensionSchemasResult(result);
    }

    public Task ExecuteResultAsync(ActionContext context)
    {
      return _result.ExecuteResultAsync(context);
    }

    public enum ResultType
    {
      Special = 0,
      OK = 1
    }
  }
}
