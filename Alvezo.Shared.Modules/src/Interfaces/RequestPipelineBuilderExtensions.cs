/*
 * Extension methods that add ASP.NET Core middleware to an IRequestPipelineBuilder at a chosen
 * priority without adding it twice. Registrations go through TryInsert, which records a key in the
 * builder's PipelineData and skips the insert when that key is already present, so calling
 * UseRouting twice adds routing once. InsertEndpoint bypasses this check.
 */
using System;
using Alvezo.Shared.Modules.Enumerations;
using Microsoft.AspNetCore.Builder;

namespace Alvezo.Shared.Modules.Interfaces;

#pragma warning disable CA1822 // Mark members as static
public static class RequestPipelineBuilderExtensions
{

    /// <summary>
    /// Insert the aspnet command if it is not yet existing in the pipline
    /// </summary>
    public static IRequestPipelineBuilder TryInsert(this IRequestPipelineBuilder pipelineBuilder,  Enumerations.PipelinePriority priority, object key,
        Action<IApplicationBuilder> build)
    {
        // When a key is already present the builder is returned unchanged, so the first delegate
        // registered for a key wins even if a later one differs.
        if (pipelineBuilder.PipelineData.ContainsKey(key)) return pipelineBuilder;
        pipelineBuilder.PipelineData.Add(key, build);
        pipelineBuilder.Insert(priority, build);
        return pipelineBuilder;
    }
    /// <summary>
    /// The delegate serves as its own key, so only a later call that passes an equal delegate is
    /// skipped.
    /// </summary>
    public static IRequestPipelineBuilder TryInsert(this IRequestPipelineBuilder pipelineBuilder, Enumerations.PipelinePriority priority,
        Action<IApplicationBuilder> build) => TryInsert(pipelineBuilder,priority, build, build);
    
    public static IRequestPipelineBuilder UseRouting(this IRequestPipelineBuilder pipelineBuilder) => 
        TryInsert(pipelineBuilder, PipelinePriority.Routing, app => app.UseRouting());
    public static IRequestPipelineBuilder UseAuthentication(this IRequestPipelineBuilder pipelineBuilder) => 
        TryInsert(pipelineBuilder, PipelinePriority.Authentication, app => app.UseAuthentication());
    public static IRequestPipelineBuilder UseAuthorization(this IRequestPipelineBuilder pipelineBuilder) => 
        TryInsert(pipelineBuilder, PipelinePriority.Authorization, app => app.UseAuthorization());
    public static IRequestPipelineBuilder UseHsts(this IRequestPipelineBuilder pipelineBuilder) =>
        TryInsert(pipelineBuilder, PipelinePriority.Early, app => app.UseHsts());
    public static IRequestPipelineBuilder UseHttpsRedirection(this IRequestPipelineBuilder pipelineBuilder) =>
        TryInsert(pipelineBuilder, PipelinePriority.Early, app => app.UseHttpsRedirection());
    /// <summary>
    /// This overload keys on its delegate, while the policy overload keys on a tuple, so the two
    /// never block each other.
    /// </summary>
    public static IRequestPipelineBuilder UseCors(this IRequestPipelineBuilder pipelineBuilder) =>
        TryInsert(pipelineBuilder, PipelinePriority.Routing.After(100), app => app.UseCors());
    public static IRequestPipelineBuilder UseCors(this IRequestPipelineBuilder pipelineBuilder, string policyName)
    {
        // Value tuples compare by their elements, so each policy name is inserted once and
        // different policies each get their own entry.
        var cacheKey = (nameof(UseCors), policyName);
        return TryInsert(pipelineBuilder, PipelinePriority.Routing.After(100), cacheKey,
                app => app.UseCors(policyName));
    }
    
    /// <summary>
    /// Calls Insert directly rather than TryInsert, so every call adds another UseEndpoints step.
    /// </summary>
    public static IRequestPipelineBuilder InsertEndpoint(this IRequestPipelineBuilder pipelineBuilder, Action<Microsoft.AspNetCore.Routing.IEndpointRouteBuilder> buildEndppoints) => 
        pipelineBuilder.Insert(PipelinePriority.Endpoints, app => app.UseEndpoints(buildEndppoints));
}
