using Alvezo.Modules.Enumerations;

namespace Alvezo.Modules.Interfaces;

using System;

/// <summary>
/// Contains a result of Information about a specific module
/// </summary>
public sealed class ModuleStateResult
{
    /// <summary>
    /// Instances come only from NotFound and CreateFound, so Found and ModuleType are always set
    /// together.
    /// </summary>
    private ModuleStateResult(bool found, ModuleEntryState moduleState, AggregateException? exception,
        Type? moduleType)
    {
        Found = found;
        ModuleState = moduleState;
        Exception = exception;
        ModuleType = moduleType;
    }

    public Type? ModuleType { get; }
    public AggregateException? Exception { get; }
    public bool Found { get; }
    public ModuleEntryState ModuleState { get; }
    /// <summary>
    /// A shared instance for a missing module; it reports the Added state with no type and no
    /// exception.
    /// </summary>
    public static ModuleStateResult NotFound { get; } = new(false, ModuleEntryState.Added, null, null);

    /// <summary>
    /// Create the StateResult
    /// </summary>
    /// <param name="moduleState">the state of the module</param>
    /// <param name="exception">the exception or null</param>
    public static ModuleStateResult CreateFound<T>(ModuleEntryState moduleState, AggregateException? exception) =>
        CreateFound(moduleState, exception, typeof(T));

    /// <summary>
    /// Takes the module type explicitly, for callers that have a Type and no type argument.
    /// </summary>
    public static ModuleStateResult CreateFound(ModuleEntryState moduleState, AggregateException? exception,
        Type moduleType) =>
        new(true, moduleState, exception, moduleType);
}
