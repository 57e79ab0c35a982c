using System.Net;
using Alvezo.Apis.RemotePluginManagement;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace RemotePluginGateway.Controllers.Util;

/// <summary>
/// extension methods for converting <see cref="ErrorStatusDto"/> and <see cref="ErrorResponseDto"/> to an <see cref="IActionResult"/>, with an appropriate default status code for each error status, and allowing an override of the status code if desired
/// </summary>
public static class ErrorResponseExtensions
{
    /// <summary>
    /// convert this <paramref name="status"/> and <paramref name="body"/> to an <see cref="IActionResult"/> with the given <paramref name="statusCode"/>
    /// </summary>
    public static IActionResult ToActionResult(this ErrorStatusDto status, HttpStatusCode statusCode, ErrorBodyDto? body = null) => new JsonResult(ToErrorResponse(status, body)) { StatusCode = (int)statusCode };

    /// <summary>
    /// convert this <paramref name="status"/> and <paramref name="body"/> to an <see cref="IActionResult"/> with the default status code of <paramref name="status"/>
    /// </summary>
    public static IActionResult ToActionResult(this ErrorStatusDto status, ErrorBodyDto? body = null) => ToActionResult(status, status.GetDefaultStatusCode(), body);

    /// <summary>
    /// convert this <paramref name="status"/> and <paramref name="body"/> to an <see cref="ErrorResponseDto"/>
    /// </summary>
    public static ErrorResponseDto ToErrorResponse(this ErrorStatusDto status, ErrorBodyDto? body = null) => new ErrorResponseDto()
    {
        Status = status,
        Body = body
    };

    /// <summary>
    /// get the default http status code for this <paramref name="status"/>
    /// </summary>
    public static HttpStatusCode GetDefaultStatusCode(this ErrorStatusDto status)
    {
        // Any status not listed, including values added later, maps to 500, so a new status must
        // get its own entry here.
        return status switch
        {
            ErrorStatusDto.BadRequest => HttpStatusCode.BadRequest,
            ErrorStatusDto.RootNodeNotExisting => HttpStatusCode.NotFound,
            ErrorStatusDto.ModuleTypeNotSupported => HttpStatusCode.NotFound,
            ErrorStatusDto.NodeNotFound => HttpStatusCode.NotFound,
            ErrorStatusDto.PluginLoaderNotConnected => HttpStatusCode.NotFound,
            ErrorStatusDto.CannotCreatePluginLoader => HttpStatusCode.Conflict,
            ErrorStatusDto.StartupCommandFailed => HttpStatusCode.Conflict,
            ErrorStatusDto.SetupIsInUse => HttpStatusCode.Conflict,
            _ => HttpStatusCode.InternalServerError
        };
    }

    /// <summary>
    /// write this response to a <see cref="HttpResponse"/>
    /// </summary>
    public static Task WriteTo(this ErrorResponseDto resp, HttpResponse response, int statusCode = -1)
    {
        // A negative statusCode (the default -1) selects the status's default code; zero or any
        // other non-negative value is used as given.
        response.StatusCode = statusCode < 0 ? (int)resp.Status.GetDefaultStatusCode() : statusCode;
        // This writes the body and so starts the response; the status code has to be set before
        // this call, and headers cannot change afterwards.
        return response.WriteAsJsonAsync(resp);
    }
}
