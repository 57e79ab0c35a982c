/*
 * Keeps a stack of XML names; GetPathSegments returns them most recently pushed first, as
 * Stack.ToArray does.
 */
using System.Xml.Linq;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

public class ConvertPath
{
    private readonly Stack<XName> _path = new();

    public void Push(XName name) => _path.Push(name);
    public void Pop() => _path.Pop();

    public XName[] GetPathSegments()
    {
        return _path.ToArray();
    }
}
