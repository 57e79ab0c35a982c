/*
 * Builds a property model for a type and converts objects.
 */
using MeldaTro.Gateway.Api.Util;

namespace MeldaTro.Gateway.SelroLix.ActionMapping;

public interface IScriptObjectConverter
{
    IPropertyModel CreateModel(Type t);
    object Convert(object o);
}
