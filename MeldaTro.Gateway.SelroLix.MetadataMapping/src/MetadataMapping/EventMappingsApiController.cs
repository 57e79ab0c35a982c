/*
 * Serves the event-mapping REST operations. It turns API requests into
 * TemplatedSelroLixActionMappingConfig objects for the mapping service, and turns stored configs
 * back into API EventMapping models. Each outgoing mapping is built with ToApiEventMapping plus
 * the ActionInfo found by action name in the schemas service, so a config whose action is not in
 * the schemas cannot be returned: list reads skip it and single reads fail. Lookups by id scan
 * GetMappingConfigs in order. Each endpoint runs synchronously and returns an already completed
 * Task.
 */
using Alvezo.Apis.SelrolixActionMapping;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.SelroLix.ActionMapping.Models;
using MeldaTro.Gateway.SelroLix.MetadataMapping.Service;
using MeldaTro.Gateway.Protobuf;
using Guid = System.Guid;

namespace MeldaTro.Gateway.SelroLix.MetadataMapping;

public class EventMappingsApiController : IEventMappingsController
{
    private IGCoreActionMappingService _mappingManager;
    private IActionSchemasService _actionSchemas;
    
    public EventMappingsApiController(IGCoreActionMappingService mappingManager, IActionSchemasService actionSchemas)
    {
        _mappingManager = mappingManager;
        _actionSchemas = actionSchemas;
    }

    /// <summary>
    /// Returns BadRequest for a null body and InternalServerError when the schemas service does not
    /// know the action name. Otherwise it stores an enabled config with a fresh Guid and no
    /// condition.
    /// </summary>
    public Task<CreateEventMappingResult> CreateEventMappingAsync(
        CreateEventMappingRequest? createEventMappingsRequest = null, CancellationToken cancellationToken = default)
    {
        if (createEventMappingsRequest == null)
        {
            return Task.FromResult(CreateEventMappingResult.BadRequest);
        }

        if (!_actionSchemas.TryGetActionInfoByActionName(createEventMappingsRequest.Action, out var action))
        {
            return Task.FromResult(CreateEventMappingResult.InternalServerError);
        }
        
        // All is true for an empty sequence, so an action with no parameters also takes the
        // channel-only path, where the loop adds no template. An action with Channel plus any
        // other parameter starts with an empty template set.
        var onlyChannelParameters = action.Parameters.All(p => p.Name.Equals("Channel", StringComparison.InvariantCultureIgnoreCase));

        // When the request has no Name, one is built from Extensions and Action joined by " -> ".
        var config = new TemplatedSelroLixActionMappingConfig
        {
            Action = createEventMappingsRequest.Action,
            Extensions = createEventMappingsRequest.Extensions,
            Name = createEventMappingsRequest.Name ?? $"{createEventMappingsRequest.Extensions} -> {createEventMappingsRequest.Action}",
            Id = Guid.NewGuid(),
            IsEnabled = true,
            Condition = null,
            ParameterTemplates = new()
        };
        if (onlyChannelParameters)
        {
            // The channel is always templated from the event source for these actions, so the rule
            // needs no user-supplied parameters.
            // (under the action's own parameter name, from the event as the predefined mappings read it)
            foreach (var parameter in action.Parameters)
                config.ParameterTemplates[parameter.Name] = "data.source.channel";
        }
        // On success the stored mapping is converted back with the ActionInfo found above. The
        // none and error outcomes both become InternalServerError, so the client cannot tell them
        // apart.
        var result = _mappingManager.CreateMapping(config);

        return Task.FromResult(
            result.Match(m => CreateEventMappingResult.OK(m.ToApiEventMapping(action)),
                none => CreateEventMappingResult.InternalServerError,
                err => CreateEventMappingResult.InternalServerError));
    }

    public Task<DeleteEventMappingsResult> DeleteEventMappingsAsync(
        List<Guid>? deleteEventMappingsRequest = null, CancellationToken cancellationToken = default)
    {
        if (deleteEventMappingsRequest == null)
        {
            return Task.FromResult(DeleteEventMappingsResult.BadRequest(new ErrorResponse
            {
                Status = ErrorStatus.NUMBER_0
            }));
        }

        // The flag starts true, so an empty id list returns OK. The non-short-circuit &= still
        // calls DeleteMapping for every id after a failure, so every listed mapping is attempted,
        // and a single false turns the whole response into NotFound.
        var result = true;
        foreach (var id in deleteEventMappingsRequest)
        {
            result &= _mappingManager.DeleteMapping(id);
        }

        return Task.FromResult(result ? DeleteEventMappingsResult.OK : DeleteEventMappingsResult.NotFound(new ErrorResponse
        {
            Status = ErrorStatus.NUMBER_0
        }));
    }

    public Task<DeleteEventMappingResult> DeleteEventMappingAsync(Guid id, CancellationToken cancellationToken = default) =>
        Task.FromResult(_mappingManager.DeleteMapping(id) ? DeleteEventMappingResult.OK : DeleteEventMappingResult.NotFound(new ErrorResponse
        {
            Status = ErrorStatus.NUMBER_0
        }));

    /// <summary>
    /// Returns null when cfg.Action matches no action in the schemas service, and callers decide
    /// whether to skip the config or fail.
    /// </summary>
    private EventMapping? ConfigToMapping(TemplatedSelroLixActionMappingConfig cfg)
    {
        if (!_actionSchemas.TryGetActionInfoByActionName(
                cfg.Action,
                out var actionInfo))
        {
            return null;
        }

        return cfg.ToApiEventMapping(actionInfo!);
    }
    
    public Task<GetEventMappingsResult> GetEventMappingsAsync(CancellationToken cancellationToken = default)
    {
        // The null filter drops configs whose action has no schema without any error. The rest are
        // sorted by Name in descending order.
        return Task.FromResult(
            GetEventMappingsResult.OK(
                _mappingManager.GetMappingConfigs().Select(this.ConfigToMapping)
                    .Where(e => e != null)
                    .OrderByDescending(e => e!.Name)
                    .ToList()));
    }

    public Task<GetEventMappingByIdResult> GetEventMappingByIdAsync(Guid id,
        CancellationToken cancellationToken = default)
    {
        // An unknown id gives NotFound. A known id whose action has no schema gives
        // InternalServerError, because the config exists but cannot be converted.
        var cfg = _mappingManager.GetMappingConfigs().FirstOrDefault(e => e.Id == id);
        if (cfg == null)
        {
            return Task.FromResult(GetEventMappingByIdResult.NotFound(new ErrorResponse
            {
                Status = ErrorStatus.NUMBER_0
            }));
        }

        var mapping = ConfigToMapping(cfg);
        if (mapping == null)
        {
            return Task.FromResult(GetEventMappingByIdResult.InternalServerError);
        }

        return Task.FromResult(GetEventMappingByIdResult.OK(mapping));
    }

    public Task<UpdateEventMappingResult> UpdateEventMappingAsync(Guid id,
        EventMappingUpdateData? updateEventMappingsRequest = null, CancellationToken cancellationToken = default)
    {
        if (updateEventMappingsRequest == null)
        {
            return Task.FromResult(UpdateEventMappingResult.BadRequest);
        }

        var identifiedConfig = _mappingManager.GetMappingConfigs().FirstOrDefault(e => e.Id == id);
        if (identifiedConfig == null)
        {
            return Task.FromResult(UpdateEventMappingResult.NotFound(new ErrorResponse
            {
                Status = ErrorStatus.NUMBER_0
            }));
        }

        // Predefined mappings can only be switched on or off. Every other field in the request,
        // and the parameter validation, is skipped for them.
        if (identifiedConfig.IsPredefined)
        {
            identifiedConfig.IsEnabled = updateEventMappingsRequest.Active;
        }
        else
        {
            // Rejects the update if any mapping has a blank parameter name or a null template
            // value. This check runs before any field is assigned, so a rejected request leaves
            // the config unchanged.
            if (updateEventMappingsRequest.ParameterMappings.Any(e =>
                    string.IsNullOrWhiteSpace(e.ActionParameterName) ||
                    e.ParameterTemplateValue == null))
            {
                return Task.FromResult(UpdateEventMappingResult.BadRequest);
            }

            identifiedConfig.IsEnabled = updateEventMappingsRequest.Active;
            identifiedConfig.Name = updateEventMappingsRequest.Name;
            identifiedConfig.Extensions = updateEventMappingsRequest.Extensions;
            identifiedConfig.Condition = updateEventMappingsRequest.Condition;
            // The new templates replace the old set entirely. The name comparison is
            // case-sensitive. Duplicate parameter names make ToDictionary throw.
            identifiedConfig.ParameterTemplates = updateEventMappingsRequest.ParameterMappings
                .Where(e => e.ActionParameterName != "channel") // do not allow override of channel --> only controlled by the mapping
                .ToDictionary(
                    e => e.ActionParameterName!,
                    e => e.ParameterTemplateValue!);
        }

        // The config was changed in place before this call. The response looks up the action again
        // from the returned config's Action.
        var updatedConfig = _mappingManager.UpdateMapping(identifiedConfig);
        return Task.FromResult(updatedConfig.Match<UpdateEventMappingResult>(
            m =>
            {
                if (_actionSchemas.TryGetActionInfoByActionName(m.Action, out var actionInfo))
                {
                    return UpdateEventMappingResult.OK(m.ToApiEventMapping(actionInfo));
                }

                return UpdateEventMappingResult.InternalServerError;
            },
            none => UpdateEventMappingResult.InternalServerError,
            err => UpdateEventMappingResult.InternalServerError));
    }
}
