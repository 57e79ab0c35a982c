/*
 * Logs an error and then throws a plain Exception carrying the error text, so neither method ever
 * returns normally.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Extensions;

public static class LoggerExtensions
{
    public static void LogErrorAndThrow(this ILogger logger, string message, string error)
    {
        // The message is the log template, and error fills its placeholder.
        logger.LogError(message, error);
        throw new Exception(error);
    }
    
    public static void LogErrorAndThrow(this ILogger logger, string error)
    {
        logger.LogError(error);
        throw new Exception(error);
    }
}
