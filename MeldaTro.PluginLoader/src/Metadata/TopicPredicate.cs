/*
 * Matches element text against an expected topic, splitting it on '/' into segments that may each
 * carry a "prefix:" resolved through the global namespace manager. A match needs equal namespace,
 * case-sensitive equal local value, and the same segment count. For example,
 * "tns1:RuleEngine/Motion" matches [(uri of tns1, "RuleEngine"), (null, "Motion")].
 */
using MeldaTro.PluginLoader.Metadata.ConverterEngine;

namespace MeldaTro.PluginLoader.Metadata;

public class TopicPredicate : ElementContentPredicate
{
    (string? ns, string value)[] _topicSegments;
    public TopicPredicate((string? ns, string value)[] topic)
    {
        _topicSegments = topic;
    }

    protected override bool ContentMatches(ref ConvertContext ctx, string content)
    {
        var span = content.AsSpan();
        int start = 0;
        int i = 0;
        int j;

        // A trailing slash adds no segment: for "a/b/" the loop leaves start equal to the length,
        // so i ends at 2.
        while (start < content.Length && (j = content.IndexOf('/', start)) != -1)
        {
            if (!SegmentMatches(ref ctx, i, span.Slice(start, j - start)))
                return false;

            i++;
            start = j + 1;
        }

        // The number of segments must equal the number of expected segments.
        if (start < span.Length)
        {
            if (!SegmentMatches(ref ctx, i, span.Slice(start)))
                return false;
            i++;
        }

        return i == _topicSegments.Length;
    }

    private bool SegmentMatches(ref ConvertContext ctx, int i, ReadOnlySpan<char> segment)
    {
        if (i >= _topicSegments.Length)
            return false;

        var rawLocal = segment;
        string? ns = null;

        // Check for ns:value
        int colon = segment.IndexOf(':');
        // A segment ending in a colon, such as "tns1:", is compared whole with a null namespace.
        if (colon != -1 && colon + 1 < segment.Length)
        {
            var nsSpan = segment.Slice(0, colon);
            rawLocal = segment.Slice(colon + 1);

            ns = ctx.GlobalNamespaceManager.LookupNamespace(new string(nsSpan));
        }

        (var expectedNs, string expectedValue) = _topicSegments[i];
        return expectedNs == ns && rawLocal.SequenceCompareTo(expectedValue.AsSpan()) == 0;
    }
}
