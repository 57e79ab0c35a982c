/*
 * Lists every action known to the schemas service, converting each ActionInfo with
 * ToApiSelroLixAction. A null Actions collection yields a 500 result, while an empty one yields OK
 * with an empty list.
 */
using Alvezo.Apis.SelrolixActionMapping;
using MeldaTro.Gateway.Api.Service;

namespace MeldaTro.Gateway.SelroLix.MetadataMapping;

public class SelroLixActionsApiController : IGCoreActionsController
{
    
    private readonly IActionSchemasService _actionSchemas;

    public SelroLixActionsApiController(IActionSchemasService actionSchemas)
    {
        _actionSchemas = actionSchemas;
    }
        
    public Task<GetSelroLixActionsResult> GetSelroLixActionsAsync(CancellationToken cancellationToken = default)
    {
        if (_actionSchemas.ActionInfos.Actions == null)
        {
            return Task.FromResult(GetSelroLixActionsResult.InternalServerError);
        }
        
        return Task.FromResult(
            GetSelroLixActionsResult.OK(
                _actionSchemas.ActionInfos.Actions.Select(x => x.ToApiSelroLixAction()).ToList()));
    }
}
