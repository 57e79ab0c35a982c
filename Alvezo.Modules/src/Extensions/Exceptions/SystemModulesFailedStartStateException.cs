/*
 * Builds one exception from an array of per-module results. The message lists every module's full
 * type name and state, while the inner AggregateException gathers only those results that carry an
 * exception.
 */
namespace Alvezo.Modules.Extensions.Exceptions;
using System;
using System.Linq;
using System.Text;
using Alvezo.Modules.Interfaces;

public class SystemModulesFailedStartStateException : ApplicationStateException
{
    public SystemModulesFailedStartStateException(ModuleStateResult[] results)
        : base(FormatMessage(results),
            new AggregateException(results.Where(e => e.Exception != null).Select(e => e.Exception!)))
    {
    }

    private static string FormatMessage(ModuleStateResult[] results)
    {
        var text = new StringBuilder();
        text.AppendLine("One or more system modules failed to initialize or start:");
        foreach (var moduleStateResult in results)
        {
            text.Append("\tModule: ");
            // A null ModuleType, as in ModuleStateResult.NotFound, leaves nothing after "Module:"
            // on that line.
            text.AppendLine(moduleStateResult.ModuleType?.FullName);
            text.Append("\tState: ");
            text.AppendLine(moduleStateResult.ModuleState.ToString());
            text.AppendLine();
        }

        return text.ToString();
    }
}
