/*
 * Five command outcomes; default(HttpsCommandsResult) is NoCommands.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public enum HttpsCommandsResult
{
    NoCommands,
    CommandsHandled,
    ErrorOccurred,
    DisableConfiguredCertificates,
    Successful
}
