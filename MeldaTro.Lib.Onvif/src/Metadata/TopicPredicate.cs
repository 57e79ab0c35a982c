/*
 * Checks an element's text against an expected topic path. The text is split on '/', and an
 * optional "prefix:" on each segment is resolved through the global namespace manager. Each
 * resulting (namespace, name) pair must equal the _topic entry at the same position. The count of
 * segments must also match.
 */
using System;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata;

public class TopicPredicate : ElementContentPredicate
{
    /// <summary>
    /// One entry per path segment, holding the namespace (null for an unprefixed segment) and the
    /// local name.
    /// </summary>
    private readonly (string?, string)[] _topic;

    public TopicPredicate((string?, string)[] topic)
    {
        _topic = topic;
    }

    protected override bool ContentMatches(ref ConvertContext ctx, string content)
    {
        var remaining = content.AsSpan();
        var start = 0;
        var index = 0;
        var next = 0;
        // Empty segments from "a//b" are still compared, and a trailing '/' adds no segment. The
        // number of segments must equal the number of _topic entries.
        while (start < content.Length && (next = content.IndexOf('/', start)) != -1)
        {
            if (!SegmentMatches(ref ctx, index, remaining[start..next])) return false;
            index++;
            start = next + 1;
        }

        if (start < remaining.Length)
        {
            // compare the last segment if one is left
            if (!SegmentMatches(ref ctx, index, remaining[start..])) return false;
            index++;
        }

        // With _topic [(N,"VideoSource"),(null,"Motion")], the content "tns1:VideoSource/Motion"
        // matches when tns1 resolves to N; "tns1:VideoSource" stops with index 1 and fails.
        return index == _topic.Length;
    }

    private bool SegmentMatches(ref ConvertContext ctx, int i, ReadOnlySpan<char> segment)
    {
        var txt = segment;
        string? ns = null;
        var split = segment.IndexOf(':');
        // A colon at the very end, as in "tns1:", is not read as a prefix, so the whole segment is
        // compared with a null namespace. A prefix the manager does not know gives null from
        // LookupNamespace, so it compares like an unprefixed segment.
        if (split != -1 && split + 1 < segment.Length)
        {
            var prefix = segment[..split];
            txt = segment[(split + 1)..];
            ns = ctx.GlobalNamespaceManager.LookupNamespace(prefix.ToString());
        }

        // Segments beyond the last expected entry fail here instead of indexing past the array.
        if (i >= _topic.Length) return false;
        var (expectedNamespace, expectedValue) = _topic[i];
        // Ordinal, case-sensitive comparison of the local name.
        return expectedNamespace == ns && txt.SequenceCompareTo(expectedValue.AsSpan()) == 0;
    }
}
