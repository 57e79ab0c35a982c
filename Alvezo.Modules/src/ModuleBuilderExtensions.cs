using System;
using System.Linq;
using System.Threading.Tasks;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.Extensions.Exceptions;
using Alvezo.Modules.Interfaces;
using Alvezo.Shared.Modules.Interfaces;

namespace Alvezo.Modules;

/// <summary>
///     Provides extension methods for the <see cref="IModuleBuilder" /> interface.
/// </summary>
public static class ModuleBuilderExtensions
{
    /// <summary>
    ///     Ensures that a module has been initialized. If the module has not been initialized or there was an error during
    ///     initialization.
    /// </summary>
    /// <typeparam name="T">The type of the module. This type must implement the <see cref="IMainBase" /> interface.</typeparam>
    /// <param name="builder">The module builder.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public static ValueTask EnsureModuleInitialized<T>(this IModuleBuilder builder)
        where T : IMainBase
    {
        // Only the init-failed and configure-failed states count as errors here; every other
        // state, including unknown ones, passes.
        return EnsureModuleStateAfterInit<T>(builder, AssertModuleInitialized<T>);
    }

    /// <summary>
    ///     Ensures that a module is running.
    /// </summary>
    /// <typeparam name="T">The type of the module. This type must implement the <see cref="IMainBase" /> interface.</typeparam>
    /// <param name="builder">The module builder.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public static ValueTask EnsureModuleRunning<T>(this IModuleBuilder builder)
        where T : IMainBase
    {
        // Anything other than Running is an error, reported as init or configure failure when that
        // applies, otherwise as an invalid state.
        return EnsureModuleStateAfterStart<T>(builder, state =>
            state?.ModuleState switch
            {
                ModuleEntryState.Running => null,
                _ => AssertModuleHasKnownState<T>(state)
            });
    }

    /// <summary>
    ///     Ensures that all system modules are running.
    /// </summary>
    /// <param name="builder">The module builder.</param>
    /// <returns>A <see cref="ValueTask" /> representing the asynchronous operation.</returns>
    public static ValueTask EnsureAllSystemModulesRunning(this IModuleBuilder builder)
    {
        return EnsureAfterModulesStarted(builder, () =>
        {
            // Evaluated only after system modules have started, so each state reflects the
            // finished startup.
            Interfaces.ModuleStateResult[] moduleStates = builder.GetSystemModuleStates();

            // Validate all module states
            bool hasErrors = moduleStates.Any(e => e.ModuleState switch
            {
                ModuleEntryState.Added => false,
                ModuleEntryState.Running => false,
                ModuleEntryState.Completed => false,
                _ => true
            });

            // One aggregate exception carrying every system module's state is returned, rather
            // than one per failing module.
            return hasErrors ? new SystemModulesFailedStartStateException(moduleStates) : null;
        }, ModuleFilter.OnlySystemModules);
    }

    /// <summary>
    ///     Ensures that the application has been initialized successfully.
    /// </summary>
    /// <param name="builder">The module builder.</param>
    /// <returns>A ValueTask that represents the asynchronous operation.</returns>
    public static ValueTask EnsureApplicationInitialized(this IModuleBuilder builder)
    {
        return EnsureApplicationInitializedAfterInit(builder);
    }

    /// <summary>
    ///     Ensures that the application has been initialized after the initialization phase.
    /// </summary>
    /// <param name="builder">The module builder.</param>
    /// <returns>A ValueTask that represents the asynchronous operation.</returns>
    private static ValueTask EnsureApplicationInitializedAfterInit(IModuleBuilder builder)
    {
        return EnsureAfterInit(builder, () =>
        {
            var state = builder.GetApplicationState();

            // A null or empty error list counts as success; any configure errors are wrapped
            // together in an AggregateException.
            return state.ConfigureErrors is { Length: > 0 }
                ? new ApplicationConfigureFailedStateException(new AggregateException(state.ConfigureErrors))
                : null;
        });
    }

    /// <summary>
    ///     Ensures that a module has been added after the initialization phase.
    /// </summary>
    /// <typeparam name="T">The type of the module. This type must implement the <see cref="IMainBase" /> interface.</typeparam>
    /// <param name="builder">The module builder.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public static ValueTask EnsureModuleAdded<T>(this IModuleBuilder builder)
        where T : IMainBase
    {
        // Added is accepted alongside Running because this check runs right after initialization,
        // before modules are necessarily started.
        return EnsureModuleStateAfterInit<T>(builder, state =>
            state?.ModuleState switch
            {
                ModuleEntryState.Running => null,
                ModuleEntryState.Added => null,
                _ => AssertModuleHasKnownState<T>(state)
            });
    }

    /// <summary>
    ///     Asserts that the module has been initialized.
    /// </summary>
    /// <typeparam name="T">The type of the module. This type must implement the <see cref="IMainBase" /> interface.</typeparam>
    /// <param name="state">The module state result.</param>
    /// <returns>An instance of <see cref="ApplicationStateException" /> if the module is not initialized; otherwise, null.</returns>
    private static ApplicationStateException AssertModuleInitialized<T>(ModuleStateResult state)
        where T : IMainBase
    {
        // A null state yields null here, meaning no failure is reported.
        return state?.ModuleState switch
        {
            ModuleEntryState.InitFailed => new ModuleInitializationFailedStateException(typeof(T), state.Exception),
            ModuleEntryState.ConfigureFailed => new ModuleConfigureFailedStateException(typeof(T), state.Exception),
            _ => null
        };
    }

    /// <summary>
    ///     Asserts that the module has a known state after initialization.
    /// </summary>
    /// <typeparam name="T">The type of the module. This type must implement the <see cref="IMainBase" /> interface.</typeparam>
    /// <param name="state">The <see cref="ModuleStateResult" /> representing the state of the module.</param>
    /// <returns>
    ///     If an error occurred during module initialization, an <see cref="ApplicationStateException" /> representing the
    ///     initialization failure is returned; otherwise, an <see cref="ApplicationStateException" /> indicating an unknown
    ///     module state is returned.
    /// </returns>
    private static ApplicationStateException AssertModuleHasKnownState<T>(ModuleStateResult state)
        where T : IMainBase
    {
        // Failures from init or configure take priority over the generic invalid-state error.
        return AssertModuleInitialized<T>(state) ?? new InvalidModuleStateStateException(typeof(T), state.ModuleState);
    }

    /// <summary>
    ///     Ensures that a module is initialized and its state is valid.
    /// </summary>
    /// <typeparam name="T">The type of the module. This type must implement the <see cref="IMainBase" /> interface.</typeparam>
    /// <param name="builder">The module builder.</param>
    /// <param name="assert">The method to assert the module state.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public static ValueTask EnsureModuleStateAfterInit<T>(IModuleBuilder builder,
        Func<ModuleStateResult, ApplicationStateException> assert)
        where T : IMainBase
    {
        return EnsureAfterInit(builder, () => AssertModuleStateCore<T>(builder, assert));
    }

    /// <summary>
    ///     Ensures that a module has been started and asserts its state after the module starts.
    /// </summary>
    /// <typeparam name="T">The type of the module. This type must implement the <see cref="IMainBase" /> interface.</typeparam>
    /// <param name="builder">The module builder.</param>
    /// <param name="assert">A method used to assert the module's state.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public static ValueTask EnsureModuleStateAfterStart<T>(IModuleBuilder builder,
        Func<ModuleStateResult, ApplicationStateException> assert)
        where T : IMainBase
    {
        return EnsureAfterModulesStarted(builder, () => AssertModuleStateCore<T>(builder, assert));
    }

    /// <summary>
    ///     Ensures that a task has completed successfully after the module has been initialized.
    /// </summary>
    /// <param name="builder">The module builder.</param>
    /// <param name="assert">The method that asserts the application state.</param>
    /// <returns>
    ///     A ValueTask that represents the asynchronous operation. If the application state is successfully validated,
    ///     the task will be completed successfully, otherwise it will be in a faulted state with an ApplicationStateException.
    /// </returns>
    private static ValueTask EnsureAfterInit(IModuleBuilder builder,
        Func<ApplicationStateException> assert)
    {
        // The wait task is started once and shared by the fast path and the async path, so the
        // builder is asked to wait only once per call.
        Task initWaitHandle = builder.WaitTillInitializedAsync();
        // When initialization has already finished, the assertion runs synchronously and no async
        // state machine or Task is allocated.
        if (initWaitHandle.IsCompletedSuccessfully)
        {
            ApplicationStateException result = assert();
            // A failure is returned as a faulted ValueTask rather than thrown, so callers see the
            // same behaviour as on the awaited path.
            return result == null ? ValueTask.CompletedTask : ValueTask.FromException(result);
        }

        // A faulted or cancelled wait task is not treated as "already done"; it goes to the async
        // path, where awaiting it rethrows its own exception before the assertion runs.
        return new ValueTask(EnsureAfterAsync(initWaitHandle, assert));
    }

    /// <summary>
    ///     Asynchronously waits for the completion of a task and asserts that the application state
    ///     is valid after the completion of the task.
    /// </summary>
    /// <param name="initWaitHandle">A task that represents the waiting for application initialization.</param>
    /// <param name="assert">A delegate that performs the assertion on the application state.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    private static async Task EnsureAfterAsync(Task initWaitHandle, Func<ApplicationStateException> assert)
    {
        // The assertion must only run after the wait completes, because module and application
        // states are not final before then.
        await initWaitHandle;
        var ex = assert();
        if (ex != null)
            throw ex;
    }

    /// <summary>
    ///     Ensures that the specified assertion is true after the modules are started.
    /// </summary>
    /// <param name="builder">The module builder.</param>
    /// <param name="assert">The assertion to be evaluated.</param>
    /// <param name="filter">The module filter to determine which modules to start.</param>
    /// <returns>
    ///     A task representing the asynchronous operation. If the assertion is true, the task will complete successfully;
    ///     otherwise, the task will complete with an <see cref="ApplicationStateException" />.
    /// </returns>
    private static ValueTask EnsureAfterModulesStarted(IModuleBuilder builder,
        Func<ApplicationStateException> assert, ModuleFilter filter = ModuleFilter.AllModules)
    {
        // The filter decides which modules must have started before the assertion reads their
        // states; system-module checks pass only system modules.
        var initWaitHandle = builder.WaitTillModulesStartedAsync(filter);
        // Same fast path as after initialization: a completed wait lets the check run
        // synchronously.
        if (initWaitHandle.IsCompletedSuccessfully)
        {
            var result = assert();
            return result == null ? ValueTask.CompletedTask : ValueTask.FromException(result);
        }

        return new ValueTask(EnsureAfterAsync(initWaitHandle, assert));
    }

    /// <summary>
    ///     Asserts the state of a module.
    /// </summary>
    /// <typeparam name="T">The type of the module. It must implement the <see cref="IMainBase" /> interface.</typeparam>
    /// <param name="builder">The module builder.</param>
    /// <param name="assert">The method used to assert the module state.</param>
    /// <returns>
    ///     An instance of <see cref="ApplicationStateException" /> if the module state does not match the expected state;
    ///     otherwise, null.
    /// </returns>
    private static ApplicationStateException AssertModuleStateCore<T>(IModuleBuilder builder, Func<ModuleStateResult, ApplicationStateException> assert)
        where T : IMainBase
    {
        var state = builder.GetModuleState<T>();

        // A module missing from the builder is reported as not found before any state check, so
        // assert delegates receive only found states.
        return state.Found == false ? new ModuleNotFoundStateException(typeof(T)) : assert(state);
    }
}
