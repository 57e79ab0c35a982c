/*
 * Turns an unhandled exception captured by ASP.NET Core's exception handler middleware into an
 * error body sent with status 500. HandleException reads optional options from the request's
 * services, picks the short or the detailed error body, and writes it through the WriteTo helper.
 * Without the middleware's path feature, only the status code is set.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Alvezo.Apis.RemotePluginManagement;
using RemotePluginGateway.Controllers.Util;

namespace RemotePluginGateway.Controllers;

/// <summary>
///     https://learn.microsoft.com/en-us/aspnet/core/fundamentals/error-handling?view=aspnetcore-10.0#produce-a-problemdetails-payload-for-exceptions
/// </summary>
internal class ApiExceptionHandlerOptions
{
    /// <summary>
    ///     This options instructs the exception handler to return more detailed exception information
    /// </summary>
    internal bool UseDevelopmentResponse { get; set; } = false;
}

internal static class ApiExceptionHandler
{
    /// <summary>
    ///     This handler catches all uncatched exceptions that are catched by the minimal API
    /// </summary>
    internal static async Task HandleException(HttpContext context)
    {
        // If no options are registered, a default instance is used, so UseDevelopmentResponse is
        // false and only the message is returned.
        var exceptionHandlerOptions = context.RequestServices.GetService<IOptions<ApiExceptionHandlerOptions>>()?.Value ?? new ApiExceptionHandlerOptions();

        IExceptionHandlerPathFeature? exceptionHandlerPathFeature = context.Features.Get<IExceptionHandlerPathFeature>();
        HttpResponse response = context.Response;
        // The exception handler middleware sets this feature; when it is absent there is no
        // exception to report, so the response gets status 500 and no body.
        if (exceptionHandlerPathFeature == null)
        {
            response.StatusCode = StatusCodes.Status500InternalServerError;
            return;
        }

        ErrorResponseDto errorResponse = exceptionHandlerOptions.UseDevelopmentResponse
            ? GetDevelopmentErrorResponse(exceptionHandlerPathFeature.Error)
            : GetErrorResponse(exceptionHandlerPathFeature.Error);
        await errorResponse.WriteTo(response, StatusCodes.Status500InternalServerError);
    }

    private static ErrorResponseDto GetErrorResponse(Exception exception)
    {
        // The non-development body carries only the message and never the stack trace; a null
        // exception gives an empty message.
        const ErrorStatusDto errorStatus = ErrorStatusDto.SystemError;
        var body = new ErrorBodyDto
        {
            Exception = new ExceptionInfoDto
            {
                Message = exception?.Message ?? string.Empty,
            }
        };

        ErrorResponseDto errorResponse = errorStatus.ToErrorResponse(body);

        return errorResponse;
    }

    private static ErrorResponseDto GetDevelopmentErrorResponse(Exception exception)
    {
        // In the detailed variant, a null exception still yields a SystemError body, with a fixed
        // placeholder message, instead of throwing.
        if (exception == null)
        {
            return ErrorStatusDto.SystemError.ToErrorResponse(new ErrorBodyDto
            {
                Exception = new ExceptionInfoDto
                {
                    Message = "no exception provided"
                }
            });
        }

        ErrorResponseDto errorResponse = ErrorStatusDto.SystemError.ToErrorResponse(new ErrorBodyDto
        {
            Exception = new ExceptionInfoDto
            {
                Message = exception.Message,
                StackTrace = exception.StackTrace,
            }
        });

        return errorResponse;
    }
}
