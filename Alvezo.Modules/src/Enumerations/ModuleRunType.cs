namespace Alvezo.Modules.Enumerations;

/// <summary>
/// How the application is run; Unspecified is the default of Run.
/// </summary>
public enum ModuleRunType
{
    Unspecified,
    NormalConsole,
    WithWebHost,
    TestServer,
    /// <summary>Run is started and not awaited by the caller; no separate behaviour.</summary>
    FireAndForget = Unspecified
}
