namespace Alvezo.Shared.Modules.Interfaces
{
    /// <summary>
    /// Exposes the host environment name, which is free text and not restricted to the standard
    /// names.
    /// </summary>
    public interface IApplicationEnvironment
    {
        /// <summary>
        /// An environment variable (DOTNET_ENVIRONMENT or ASPNETCORE_ENVIRONMENT) was used to set this environment
        /// Possible values depends on development environment. All examples are valid: "Production", "Production_Master2", ...
        /// </summary>
        string EnvironmentName { get; }
    }
}
