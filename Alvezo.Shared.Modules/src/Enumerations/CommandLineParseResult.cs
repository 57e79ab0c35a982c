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
        CommandLineParamsFoundContinue = 1,

        /// <summary>An error ended the command; the run ends at once.</summary>
        Abort = -3,
        Error = Abort,
        ErrorOccurred = Abort,

        /// <summary>The module handled its command; the run ends without asking the other modules.</summary>
        Quit = QuitImmediately,
        Exit = QuitImmediately,
        ExitImmediately = QuitImmediately,
        StopEvaluatingModules = QuitImmediately,

        /// <summary>The module handled its command; the other modules still parse, then the run ends.</summary>
        Handled = QuitAfterOtherCalls,
        LeaveProcess = QuitAfterOtherCalls,
        TerminateNoError = QuitAfterOtherCalls,

        /// <summary>Nothing for the module to do; the application starts normally.</summary>
        NotDefined = NoCommandLineParamsFound,
        NotHandled = NoCommandLineParamsFound,
        Normal = NoCommandLineParamsFound,
        Success = NoCommandLineParamsFound,
        Continue = NoCommandLineParamsFound,
        Default_Continue = NoCommandLineParamsFound,

        /// <summary>The module handled its command and the application starts normally.</summary>
        HandledContinue = CommandLineParamsFoundContinue,
    }
}
