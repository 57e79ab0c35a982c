/*
 * A tree of named properties, each child itself a model, traversed through a visitor.
 */
namespace MeldaTro.Gateway.Api.Util;

public interface IPropertyModel
{
    IReadOnlyDictionary<string, IPropertyModel> Properties { get; }
    string Name { get; }
    bool CanAcceptType(Type t);
    void Accept(string propertyName, PropertyModelVisitor visitor);
}
