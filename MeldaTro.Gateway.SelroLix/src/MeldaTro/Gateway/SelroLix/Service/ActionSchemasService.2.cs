/*
 * Keeps the action schemas it is given and hands them out once they have been set.
 */
using System;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Api.Service;

namespace MeldaTro.Gateway.SelroLix.Service;

public partial class ActionSchemasService : IActionSchemasService
{
    /// <summary>
    /// Reading before SetActionSchemas runs, or after it stored null, throws instead of returning
    /// null.
    /// </summary>
    public ActionInfosWrapper ActionInfos => _actionInfos ?? throw new Exception("action schemas not initialized");

    public void SetActionSchemas(ActionInfosWrapper schemas)
    {
        _actionInfos = schemas;
    }
}
