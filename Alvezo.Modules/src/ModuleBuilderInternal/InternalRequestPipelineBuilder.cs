/*
 * Collects pipeline delegates by priority and applies them once to an IApplicationBuilder. Each
 * path area gets its own nested builder. The first MapArea for a path queues a delegate that maps
 * that path and applies the nested builder inside the branch; later calls for the same path only
 * add to that nested builder. Once Apply has run, Insert and MapArea throw.
 */
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Alvezo.Modules.ModuleBuilderInternal;

internal class InternalRequestPipelineBuilder
{
    Dictionary<PathString, InternalRequestPipelineBuilder>? _areas;

    /// <summary>
    /// PriorityQueue dequeues the lowest priority first, and entries with equal priority have no
    /// guaranteed order among themselves.
    /// </summary>
    PriorityQueue<ModuleOwnedDelegate<IApplicationBuilder>, int> _builders = new PriorityQueue<ModuleOwnedDelegate<IApplicationBuilder>, int>();

    bool _isApplied = false;

    public void Insert(ModuleOwnedDelegate<IApplicationBuilder> build)
    {
        AssertNotApplied();
        _builders.Enqueue(build, build.Priority);
    }

    public void MapArea(InternalModuleInfo moduleInfo, PathString path, Action<IRequestPipelineBuilder> buildArea, int priority)
    {
        AssertNotApplied();

        var areas = _areas ??= new ();
        if (!areas.TryGetValue(path, out var areaBuilder))
        {
            // The area's position is fixed by the first call's priority. MapArea("/api", 10)
            // followed by MapArea("/api", 1) keeps the area at 10.
            areaBuilder = new();
            areas.Add(path, areaBuilder);
            Insert(GetMapAreaBuilderDelegate(moduleInfo, path, areaBuilder, priority));
        }
        
        var builder = new RequestPipelineBuilder(areaBuilder, moduleInfo);
        buildArea(builder);
    }

    private ModuleOwnedDelegate<IApplicationBuilder> GetMapAreaBuilderDelegate(InternalModuleInfo moduleInfo, PathString path, InternalRequestPipelineBuilder areaBuilder, int priority) => new ModuleOwnedDelegate<IApplicationBuilder>(moduleInfo, app =>
        app.Map(path, areaApp =>
        {
            // Runs when the outer Apply invokes this delegate, and it marks the nested builder as
            // applied too.
            areaBuilder.Apply(areaApp);
        }
    ), priority);

    private void AssertNotApplied()
    {
        if (_isApplied) throw new InvalidOperationException("This RequestPipelineBuilder was already applied");
    }

    internal void Apply(IApplicationBuilder app)
    {
        // Set before dequeuing, so a delegate that inserts into this builder during Apply throws;
        // ModuleOwnedDelegate.Invoke records that error on the module.
        _isApplied = true;
        
        // Dequeuing empties the queue, so each delegate runs at most once.
        while (_builders.TryDequeue(out var main, out var prio))
        {
            main.Invoke(app);
        }
    } 
}
