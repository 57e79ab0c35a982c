namespace Alvezo.Metadata.Visitors;

/// <summary>
/// Dispatches a node to the Visit method of its kind; groups and lists visit their children by
/// default, leaves do nothing.
/// </summary>
public abstract class DataVisitor
{
    public virtual void Visit(DataNode node)
    {
        switch (node)
        {
            case DataNode.Group g: VisitGroup(g); break;
            case DataNode.List l: VisitList(l); break;
            case DataNode.Bool b: VisitBool(b); break;
            case DataNode.Int i: VisitInt(i); break;
            case DataNode.Float f: VisitFloat(f); break;
            case DataNode.String s: VisitString(s); break;
            case DataNode.Uuid u: VisitUuid(u); break;
            case DataNode.DateTime d: VisitDateTime(d); break;
            case DataNode.DateTimeOffset d: VisitDateTimeOffset(d); break;
            case DataNode.TimeSpan t: VisitTimeSpan(t); break;
            case DataNode.Buffer b: VisitBuffer(b); break;
        }
    }

    public virtual void VisitGroup(DataNode.Group group)
    {
        foreach (var child in group.Properties.Values)
            Visit(child);
    }

    public virtual void VisitList(DataNode.List list)
    {
        foreach (var element in list.Elements)
            Visit(element);
    }

    public virtual void VisitBool(DataNode.Bool b) { }
    public virtual void VisitInt(DataNode.Int i) { }
    public virtual void VisitFloat(DataNode.Float f) { }
    public virtual void VisitString(DataNode.String s) { }
    public virtual void VisitUuid(DataNode.Uuid uuid) { }
    public virtual void VisitDateTime(DataNode.DateTime d) { }
    public virtual void VisitDateTimeOffset(DataNode.DateTimeOffset d) { }
    public virtual void VisitTimeSpan(DataNode.TimeSpan t) { }
    public virtual void VisitBuffer(DataNode.Buffer b) { }
}
