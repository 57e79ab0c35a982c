using MeldaTro.Metadata;
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

/// <summary>
/// Collects the values produced by its children into one group and appends that group to a list at
/// the output target.
/// </summary>
public class AppendToConverterNode : ConverterNode
{
	private OutputTarget _target;
	private string? _groupBy;

	public AppendToConverterNode(OutputTarget target, string? groupBy)
	{
		_target = target;
		_groupBy = groupBy;
	}

	/// <summary>
	/// Has no element of its own, so it applies wherever any child matches, without consuming XML
	/// itself.
	/// </summary>
	public override bool Matches(ref ConvertContext ctx) => AnyChildMatches(ref ctx);

	protected override void MergeInto(ref ConvertContext ctx)
		=> MergeChildConverters(ref ctx, shouldAdvanceXml: false);

	/// <summary>
	/// Converts the children into a group node.
	/// </summary>
	protected override bool ApplyChildConverters(ref ConvertContext ctx)
	{
		// Children write into a fresh group instead of the caller's data, so their output becomes
		// one list entry.
		var groupBuilder = DataNode.CreateGroup();
		var ctx2 = ctx with { Data = groupBuilder };
		bool childConverterSucceeded = base.ApplyChildConverters(ref ctx2);

		var group = groupBuilder.Build();

		// it is okay for the ChildConverters to do nothing, which is true when group.Properties.Count == 0
		if (childConverterSucceeded && group.Properties.Count > 0)
		{
			// if this config specifies a group by key we have to merge the new list into the old one
			if (_groupBy is not null && group.TryGetValue(_groupBy, out var groupValue))
			{
				// With GroupBy, an existing entry whose group key equals the new one is merged
				// instead of adding a duplicate; without a key value it falls back to a plain
				// append.
				_target.MergeAppendValue(ctx.Data, group, n =>
					n is DataNode.Group g
					&& g.TryGetValue(_groupBy, out var nodeValue)
					&& nodeValue == groupValue);
			}
			else
			{
				_target.AppendValue(ctx.Data, group);
			}
		}

		return childConverterSucceeded;
	}
}
