/*
 * Collects the action and result filters registered for one operation and runs them around the
 * next delegate. Synchronous action filters run by ascending priority before the async filters,
 * then the next delegate, then the same synchronous filters again for OnActionExecuted. Result
 * filters follow the same before-and-after pattern. As a ref struct it lives only on the stack.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Alvezo.Shared.Modules.MicroUi;

public readonly ref struct OperationFeatureContext
{
	private readonly List<IAsyncActionFilter> _asyncActionFilters;
	private readonly List<(IActionFilter ActionFilter, int Priority)> _actionFilters;
	private readonly List<(IResultFilter ResultFilter, int Priority)> _resultFilters;

	public OperationFeatureContext()
	{
		_asyncActionFilters = [];
		_actionFilters = [];
		_resultFilters = [];
	}


	public void AddActionFilter(IActionFilter actionFilter, int priority = 0)
		=> _actionFilters.Add((actionFilter, priority));

	public void AddAsyncActionFilter(IAsyncActionFilter actionFilter, int priority = 0)
		=> _asyncActionFilters.Add(actionFilter);

	public void AddResultFilter(IResultFilter resultFilter, int priority = 0)
		=> _resultFilters.Add((resultFilter, priority));


	internal Task ExecuteActionFiltersAsync(ActionExecutingContext context, ActionExecutionDelegate next)
		=> ExecuteActionFiltersImplAsync(_actionFilters.OrderBy(e => e.Priority).Select(e => e.ActionFilter).ToArray(), _asyncActionFilters.ToArray(), context, next);

	internal Task ExecuteResultFiltersAsync(ResultExecutingContext context, ResultExecutionDelegate next)
		=> ExecuteResultFiltersImplAsync(_resultFilters.OrderBy(e => e.Priority).Select(e => e.ResultFilter).ToArray(), context, next);

	internal static async Task ExecuteActionFiltersImplAsync(IActionFilter[] actionFilters, IAsyncActionFilter[] asyncActionFilters, ActionExecutingContext context, ActionExecutionDelegate next)
	{
		foreach (IActionFilter filter in actionFilters)
		{
			filter.OnActionExecuting(context);
			// A filter that sets Result short-circuits the operation, skipping the async filters,
			// the next delegate and every OnActionExecuted call.
			if (context.Result != null)
				return;
		}

		ActionExecutionDelegate fwd = next;
		// Wrapping from the last filter to the first makes the first registered async filter the
		// outermost, so it runs first.
		for (int i = asyncActionFilters.Length - 1; i >= 0; --i)
		{
			IAsyncActionFilter filter = asyncActionFilters[i];
			ActionExecutionDelegate n = fwd;
			fwd = async () =>
			{
				ActionExecutedContext? executedContext = null;
				await filter.OnActionExecutionAsync(context, async () =>
				{
					return executedContext = await n();
				});

				// If the filter never calls its next delegate, the result is a new context with no
				// filters and no controller, so outer filters still receive one.
				return executedContext ?? new ActionExecutedContext(context, [], null);
			};
		}

		ActionExecutedContext executedContext = await fwd();
		foreach (IActionFilter filter in actionFilters)
		{
			filter.OnActionExecuted(executedContext);
			if (executedContext.Canceled)
				return;
		}
	}

	internal static async Task ExecuteResultFiltersImplAsync(IResultFilter[] resultFilters, ResultExecutingContext context, ResultExecutionDelegate next)
	{
		foreach (IResultFilter filter in resultFilters)
		{
			filter.OnResultExecuting(context);
			// Setting Cancel skips the next delegate and every OnResultExecuted call.
			if (context.Cancel is true)
				return;
		}

		ResultExecutedContext executedContext = await next();
		foreach (IResultFilter filter in resultFilters)
		{
			filter.OnResultExecuted(executedContext);
			if (executedContext.Canceled)
				return;
		}
	}
}
