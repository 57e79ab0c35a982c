/*
 * Base of a tree of converters that walk a shared XmlReader held in a ConvertContext passed by
 * ref. Matches decides whether a node handles the reader's current position, and Apply merges data
 * into the context. Derived nodes use the helpers to step the reader forward and try their
 * children at each position, optionally sending unmatched elements to the context's
 * UnmatchedElementHandler. Because the reader is shared, a child that advances it changes where
 * its parent resumes.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine
{
    public abstract class ConverterNode
    {
        public required ConverterNode[] ChildConverters { get; init; }

        internal virtual XName? ElementName => null;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Apply(ref ConvertContext ctx)
        {
            MergeInto(ref ctx);
        }

        public abstract bool Matches(ref ConvertContext ctx);

        protected abstract void MergeInto(ref ConvertContext ctx);

        protected virtual bool ApplyChildConverters(ref ConvertContext ctx)
        {
            bool anyApplied = false;

            XmlReader xml = ctx.Xml;
            IXmlLineInfo? lineInfo = xml as IXmlLineInfo;
            for (int i = 0; i < ChildConverters.Length; i++)
            {
                var child = ChildConverters[i];

                if (child.Matches(ref ctx))
                {
                    anyApplied = true;

                    var nodeType = xml.NodeType;
                    var depth = xml.Depth;
                    var line = lineInfo?.LineNumber ?? 0;
                    var linePos = lineInfo?.LinePosition ?? 0;

                    child.Apply(ref ctx);

                    if (xml.EOF ||
                        xml.NodeType != nodeType ||
                        xml.Depth != depth ||
                        (line != 0 && (lineInfo!.LineNumber != line || lineInfo!.LinePosition != linePos)))
                    {
                        i = -1;
                    }
                }
            }

            // True when any child matched, even if none of them moved the reader.
            return anyApplied;
        }

        [MethodImpl(MethodImplOptions.AggressiveOptimization)]
        protected void MergeChildConverters(ref ConvertContext ctx, bool captureUnmatched)
        {
            XmlReader xml = ctx.Xml;

            while (true)
            {
                bool anyApplied = ApplyChildConverters(ref ctx);

                // An unmatched element below depth 0 goes to the handler; this branch does not
                // call Read itself.
                if (captureUnmatched && !anyApplied && xml != null && xml.NodeType == XmlNodeType.Element && xml.Depth > 0)
                {
                    ctx.UnmatchedElementHandler.HandleUnmatchedElement(ref ctx);
                }
                else if (!xml.Read())
                {
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveOptimization)]
        protected void MergeChildConvertersWithinCurrentElement(ref ConvertContext ctx, bool captureUnmatched)
        {
            XmlReader xml = ctx.Xml;

            // An empty element has no children, so Read just moves past it and the caller resumes
            // after it.
            if (xml.IsEmptyElement)
            {
                xml.Read();
                return;
            }

            int startDepth = xml.Depth;
            if (!xml.Read()) return;

            while (true)
            {
                // Stops on this element's own end tag, or on any node shallower than it if a child
                // read past that tag; the reader is not moved past the end tag here.
                if ((xml.Depth == startDepth && xml.NodeType == XmlNodeType.EndElement) || xml.Depth < startDepth)
                    break;

                bool anyApplied = ApplyChildConverters(ref ctx);

                if (captureUnmatched && !anyApplied && xml.NodeType == XmlNodeType.Element)
                {
                    ctx.UnmatchedElementHandler.HandleUnmatchedElement(ref ctx);
                }
                else if (!xml.Read())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Only tests Matches on the children; nothing is applied and the reader is not moved here.
        /// </summary>
        protected bool AnyChildMatches(ref ConvertContext ctx)
        {
            for (int i = 0; i < ChildConverters.Length; i++)
            {
                if (ChildConverters[i].Matches(ref ctx))
                    return true;
            }
            return false;
        }
    }
}
