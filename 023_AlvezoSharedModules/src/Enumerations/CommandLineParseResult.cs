namespace Alvezo.Shared.Modules.Enumerations
{
    /// <summary>
    /// Negative values mean quit, 0 means no arguments were given, and InvalidReturnValue lies
    /// outside all of these.
    /// </summary>
    public enum CommandLineParseResult
    {
        InvalidReturnValue = int.MinValue,
        QuitImmediately = -1,
        QuitAfterOtherCalls = -2,
        NoCommandLineParamsFound = 0,
        CommandLineParamsFoundContinue = 1
    }
}
