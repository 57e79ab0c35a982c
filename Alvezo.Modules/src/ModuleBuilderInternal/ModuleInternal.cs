/*
 * Holds per-module startup data and the list of tasks that modules have started. RunningTaskList
 * replaces an immutable list under a lock on each change. Callers of GetCurrentList therefore get
 * a snapshot that later adds or clears do not alter.
 */
using System.Collections.Immutable;

namespace Alvezo.Modules.ModuleBuilderInternal;

internal record RunningTaskEntry(InternalModuleInfo ModuleInfo, Task RunningTask, TaskType TaskType);

internal class RunningTaskList
{
    public void AddRunningTask(RunningTaskEntry entry)
    {
        lock (this)
        {
            _runningTasks = _runningTasks.Add(entry); 
        }
    }

    public IEnumerable<RunningTaskEntry> GetCurrentList()
    {
        // Returns the current immutable instance without locking; enumerating it is unaffected by
        // later AddRunningTask or Clear calls.
        return _runningTasks;
    }

    public void Clear()
    {
        lock (this)
        {
            _runningTasks = _runningTasks.Clear();
        }
    }
    
    ImmutableList<RunningTaskEntry> _runningTasks = ImmutableList.Create<RunningTaskEntry>();
}

internal class InternalModuleInfo
{
    public List<Exception> ConfigureErrors { get; } = new List<Exception>();
    
    public int PrioModuleInit { get; }
    public Type Type { get; }
    public int PriorityRegConf { get; }
    public bool IsKnownModule { get; private set; }
    public Exception? InitializationError { get; set; }
    public object? Instance { get; set;}
    public object[]? Args { get; private set; }

    internal InternalModuleInfo(int prioModuleInit, Type type, int priorityRegConf, object[]? args = null)
    {
        PrioModuleInit = prioModuleInit;
        Type = type;
        PriorityRegConf = priorityRegConf;
        IsKnownModule = true;
        Args = args;
    }

    /// <summary>
    /// Unknown modules get init priority -1 and the lowest registration priority, so IsSystemModule
    /// returns true for them.
    /// </summary>
    internal static InternalModuleInfo CreateUnknown(Type type) => new InternalModuleInfo(-1, type, Int32.MinValue)
    {
        IsKnownModule = false
    };

    public bool IsSystemModule()
    {
        // Any init priority of -1 or below counts as a system module, e.g. -1 for unknown modules,
        // while 0 does not.
        return PrioModuleInit <= -1;
    }
}
