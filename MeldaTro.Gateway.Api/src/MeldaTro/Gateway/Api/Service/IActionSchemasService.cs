/*
 * Exposes the list of action schemas and a default lookup of one action by name.
 */
using System.Diagnostics.CodeAnalysis;
using MeldaTro.Gateway.Protobuf;

namespace MeldaTro.Gateway.Api.Service
{
    public interface IActionSchemasService
    {
        ActionInfosWrapper ActionInfos { get; }

        bool TryGetActionInfoByActionName(string name, [MaybeNullWhen(false)] out ActionInfo info)
        {
            // Linear scan using case-sensitive string equality. Duplicates resolve to the first
            // match, and no match leaves info null and returns false.
            info = ActionInfos.Actions.FirstOrDefault((ActionInfo e) => e.Name == name);
            return info != null;
        }
    }
}
