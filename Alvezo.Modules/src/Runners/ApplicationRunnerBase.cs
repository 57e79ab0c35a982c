/*
 * Runs application startup as an ordered list of named async steps, each delegating to the
 * ModuleBuilder, and stops the sequence at the first step whose result asks to exit. The
 * constructor fills the list with six default steps, which subclasses can extend through the
 * protected add and insert helpers. Subclasses also supply the run options and the service
 * provider. After the steps, RunAsync waits for running tasks and reports the stop, and the run
 * options' exit mode decides whether and when the process is ended.
 */
using Microsoft.Extensions.Hosting;
using Alvezo.Modules.Enumerations;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Options;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Alvezo.Modules.Runners;

public abstract class ApplicationRunnerBase : IApplicationRunner
{
    #region Step descriptor & names (injectable)
    protected const string StepRunModuleInitializers = "RunModuleInitializers";
    protected const string StepRunCommandLine = "RunCommandLine";
    protected const string StepNotifyInitialized = "NotifyInitialized";
    protected const string StepNotifyServiceProviderReady = "NotifyServiceProviderReady";
    protected const string StepCreateModules = "CreateModules";
    protected const string StepStartModules = "StartModules";
    /// <summary>
    /// Execution order for RunAsync. Edit it before RunAsync starts: adding a step from inside a
    /// running handler changes the list during the foreach, and List&lt;T&gt; then throws
    /// InvalidOperationException.
    /// </summary>
    private List<RunStepDescriptor> _steps;

    /// <summary> sequence of runner steps, may be injected per build </summary>
    protected readonly record struct RunStepDescriptor(string Name, Func<ValueTask<RunStepResult>> Handler);
    /// <summary> Has current step ready termination of runner sequence </summary>
    protected readonly record struct RunStepResult(bool ShouldExit);
    #endregion

    public string ApplicationName => _moduleBuilder.ProductVersion.Product.Name;

    protected readonly ModuleBuilder _moduleBuilder;
    protected ApplicationRunnerBase(ModuleBuilder moduleBuilder)
    {
        // The default order puts notifications after the command line step, so an exiting command
        // line skips module creation and start.
        _steps = new List<RunStepDescriptor>
        {
            new (StepRunModuleInitializers,           DoRunModuleInitializers),
            new (StepRunCommandLine,                  DoRunCommandLine),
            new (StepNotifyInitialized,               DoNotifyInitialized),
            new (StepNotifyServiceProviderReady,      DoNotifyServiceProviderReady),
            new (StepCreateModules,                   DoCreateModules),
            new (StepStartModules,                    DoStartModules),
        };
        _moduleBuilder = moduleBuilder;
    }

    /// <summary> default RunAsync sequence </summary>
    public async Task RunAsync()
    {
        // Options are read once, and that single value is used both inside the loop and after it.
        ApplicationRunOptions runOpts = GetRunOptions();
        // Keeps the last step's result so the code after the loop knows whether the run ended
        // early. If the list is empty, it stays default, meaning ShouldExit is false.
        RunStepResult rs = default;
        foreach (var d in _steps)
        {
            rs = await d.Handler();
            if (rs.ShouldExit)
            {
                // ExitImmediately ends the process with code 0 at once, skipping
                // WaitForRunningTasks and NotifyStopped.
                if (runOpts.ExitMode == RunModuleExitMode.ExitImmediately) { Environment.Exit(0); break; }
                else { break; }
            }
        }
        // Reached after all steps complete or after a non-immediate early exit.
        await _moduleBuilder.WaitForRunningTasks();
        _moduleBuilder.NotifyStopped();
        // Under WaitAllCompleted, the process exits only after running tasks finish and the stop
        // notification is sent. Any other mode returns normally.
        if (rs.ShouldExit && runOpts.ExitMode == RunModuleExitMode.WaitAllCompleted) Environment.Exit(0);
    }

    #region Step management
    /// <summary> add a runner step at the end of the running plan </summary>
    protected void AddRunStep(string name, Func<ValueTask<RunStepResult>> handler) => _steps.Add(new RunStepDescriptor(name, handler));

    /// <summary> inject runner step after a given step, or at the end if step name are unknown </summary>
    protected void InsertAfterRunStep(string afterStepName, string name, Func<ValueTask<RunStepResult>> handler)
    {
        int afterIndex = _steps.FindIndex(e => e.Name == afterStepName);
        // A match on the last step appends, which has the same effect as inserting at Count. An
        // unknown name also appends.
        if (afterIndex < 0 || afterIndex == _steps.Count - 1) { AddRunStep(name, handler); return; }
        _steps.Insert(afterIndex + 1, new RunStepDescriptor(name, handler));
    }

    /// <summary> inject runner step before a given step, or at the end if step name are unknown </summary>
    protected void InsertBeforeRunStep(string beforeStepName, string name, Func<ValueTask<RunStepResult>> handler)
    {
        int beforeIndex = _steps.FindIndex(e => e.Name == beforeStepName);
        // An unknown name appends at the end, not at the front, so the new step runs after every
        // existing step.
        if (beforeIndex < 0) { AddRunStep(name, handler); return; }
        _steps.Insert(beforeIndex, new RunStepDescriptor(name, handler));
    }
    #endregion

    protected abstract ApplicationRunOptions GetRunOptions();
    protected abstract IServiceProvider GetServiceProvider();

    /// <summary>
    /// Turns a null provider into an exception. Each of the three provider steps calls
    /// GetServiceProvider separately.
    /// </summary>
    private IServiceProvider GetServiceProviderAssert() => GetServiceProvider() ?? throw new Exception("GetServiceProvider returned null");

    private async ValueTask<RunStepResult> DoRunModuleInitializers()
    {
        await _moduleBuilder.RunModuleInitializersAsync();
        return new RunStepResult(false);
    }

    private async ValueTask<RunStepResult> DoRunCommandLine()
    {
        CommandLineParseResult result = await _moduleBuilder.CallCommandLine();
        // Only an Exit (quit) or Abort parse result ends the sequence; every other result
        // continues to NotifyInitialized.
        return new RunStepResult(result is CommandLineParseResult.Exit or CommandLineParseResult.Abort);
    }

    private ValueTask<RunStepResult> DoNotifyInitialized()
    {
        _moduleBuilder.NotifyInitialized();
        return ValueTask.FromResult(new RunStepResult(false));
    }

    private ValueTask<RunStepResult> DoCreateModules()
    {
        IServiceProvider serviceProvider = GetServiceProviderAssert();
        _moduleBuilder.CreateModules(serviceProvider);
        return ValueTask.FromResult(new RunStepResult(false));
    }

    private ValueTask<RunStepResult> DoStartModules()
    {
        IServiceProvider serviceProvider = GetServiceProviderAssert();
        _moduleBuilder.StartModules(serviceProvider);
        return ValueTask.FromResult(new RunStepResult(false));
    }

    private ValueTask<RunStepResult> DoNotifyServiceProviderReady()
    {
        IServiceProvider serviceProvider = GetServiceProviderAssert();
        _moduleBuilder.NotifyServiceProviderReady(serviceProvider);
        return ValueTask.FromResult(new RunStepResult(false));

    }

    public virtual Task StopAsync(CancellationToken cancellationToken)
    {
        // Stopping is handed entirely to the ModuleBuilder. Overrides can add work but should
        // still call this to stop the modules.
        return _moduleBuilder.StopInternal(cancellationToken);
    }

    public ValueTask EnsureAllSystemModulesRunning() => _moduleBuilder.EnsureAllSystemModulesRunning();
}
