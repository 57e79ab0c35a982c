using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Collections;
using Alvezo.Shared.Modules.Enumerations;

namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Places middleware by PipelinePriority instead of call order, so modules can register in any
/// order and still reach their intended slot.
/// </summary>
public interface IRequestPipelineBuilder
{
    /// <summary>
    /// This property allows to store any objects
    /// in execution order. <b>Important: </b> the used middlewares must offer the same behavior.
    /// </summary>
    IDictionary<object, object> PipelineData { get; }

    /// <summary>
    /// This function inserts any middlewares at the specified position.
    /// </summary>
    /// <param name="priority">the position in the pipeline</param>
    /// <param name="build">delegate using the <b>default building mechanism</b></param>
    IRequestPipelineBuilder Insert(PipelinePriority priority, Action<IApplicationBuilder> build);

    /// <summary>
    /// This function inserts any middlewares at the specified position.
    /// </summary>
    /// <param name="priority">the position in the pipeline</param>
    /// <param name="path">the root path prefix</param>
    /// <param name="buildArea">delegate using the <b>request pipeline builder</b></param>
    IRequestPipelineBuilder MapArea(PipelinePriority priority, PathString path, Action<IRequestPipelineBuilder> buildArea);
}
