/*
 * Keeps the schemas last passed to SetActionSchemas.
 */
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.Protobuf;

namespace MeldaTro.Gateway.SelroLix.Service;

public partial class ActionSchemasService : IActionSchemasService
{
    public void SetActionSchemas(ActionInfosWrapper schemas)
    {
        _actionInfos = schemas;
    }

    /// <summary>
    /// Reading before any SetActionSchemas call throws rather than returning null.
    /// </summary>
    public ActionInfosWrapper ActionInfos => _actionInfos ?? throw new Exception("action schemas not initialized");
}
