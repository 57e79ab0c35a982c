/*
 * Extension methods that classify an IApplicationEnvironment by comparing its EnvironmentName,
 * case-sensitively with ==, against the standard hosting names. Any other name makes all three
 * methods return false.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Shared.Modules.Interfaces;


/// <summary>
/// Helper methods for the ApplicationEnvironment class
/// </summary>
public static class ApplicationEnvironment
{
    public static bool IsDevelopment(this IApplicationEnvironment env) => env.EnvironmentName == Environments.Development;
    public static bool IsStaging(this IApplicationEnvironment env) => env.EnvironmentName == Environments.Staging;
    public static bool IsProduction(this IApplicationEnvironment env) => env.EnvironmentName == Environments.Production;
}
