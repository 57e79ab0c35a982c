/*
 * Keeps a stack of element names; because Stack.ToArray lists newest first, GetPathSegments
 * returns the innermost name first.
 */
using System.Xml.Linq;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine
{
    public class ConvertPath
    {
        private readonly Stack<XName> _path = new Stack<XName>();

        public void Push(XName name) => _path.Push(name);
        public void Pop() => _path.Pop();
        public XName[] GetPathSegments() => _path.ToArray();
    }
}
