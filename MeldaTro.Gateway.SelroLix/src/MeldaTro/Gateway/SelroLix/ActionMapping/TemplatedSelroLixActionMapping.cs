/*
 * Builds an action mapping from configuration and evaluates it against incoming data to produce an
 * action string. CreateFrom looks up the action by name, then parses the optional condition and
 * each parameter template. It returns either the mapping or an error for the first thing that
 * fails. CreateContext converts a data group into a ScriptObject exposed to templates as the
 * global "data". The context checks the condition, evaluates each parameter that has a template,
 * and passes the non-null results to the action's string generator. Evaluation errors go to
 * HandleError, which logs each distinct message only once per mapping.
 */
using Alvezo.Metadata;
using Microsoft.Extensions.Logging;
using OneOf;
using OneOf.Types;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.SelroLix.ActionMapping;
using MeldaTro.Gateway.SelroLix.ActionMapping.Models;
using MeldaTro.Gateway.Protobuf;
using RemotePluginGateway.API.Service;
using Scriban;
using Scriban.Functions;
using Scriban.Runtime;
using System.Threading.Tasks;

namespace MeldaTro.Gateway.SelroLix.ActionMapping
{
    public class TemplatedSelroLixActionMapping : IGCoreActionMapping
    {
        private readonly ActionInfo _action;
        private readonly SelroLixActionTemplate _template;
        private readonly IMediaChannelService _channels;
        private readonly ILogger _logger;
        /// <summary>
        /// Messages already logged. The set is shared by every context of this mapping and grows by
        /// one entry for each new distinct message.
        /// </summary>
        private readonly HashSet<string> _errors;

        public TemplatedSelroLixActionMapping(ActionInfo action, SelroLixActionTemplate template, TemplatedSelroLixActionMappingConfig config, IMediaChannelService channels, ILogger logger)
        {
            _action = action;
            _template = template;
            _channels = channels;
            _logger = logger;
            _errors = [];

            Config = config;
        }

        public TemplatedSelroLixActionMappingConfig Config { get; }

        public ActionInfo Action => _action;

        public static OneOf<TemplatedSelroLixActionMapping, Error<string>> CreateFrom(
            TemplatedSelroLixActionMappingConfig map,
            IActionSchemasService actionSchemas,
            IMediaChannelService channels,
            ILogger logger)
        {
            if (!actionSchemas.TryGetActionInfoByActionName(map.Action, out var actionInfo))
            {
                return new Error<string>("could not find action " + map.Action);
            }

            var templateBuilder = new SelroLixActionTemplateBuilder(actionInfo);
            // A null, empty or whitespace condition leaves the template without a condition, and
            // ConditionMatches then returns true.
            if (!string.IsNullOrWhiteSpace(map.Condition)
                && !templateBuilder.TryParseCondition(map.Condition))
            {
                return new Error<string>($"could not parse condition \"{map.Condition}\"");
            }

            foreach (var (p, t) in map.ParameterTemplates)
            {
                // Parsing stops at the first parameter that fails, so later parameters are not
                // parsed.
                if (!templateBuilder.TryParseParameter(p, t, out var error))
                {
                    return new Error<string>("could not parse parameter " + p);
                }
            }

            return new TemplatedSelroLixActionMapping(actionInfo, templateBuilder.Build(), map, channels, logger);
        }

        public IGCoreActionMappingContext CreateContext(DataNode.Group data)
        {
            return new TemplatedSelroLixActionMappingContext(this, data, HandleError);
        }

        private void HandleError(string errorMessage)
        {
            // Repeated failures with the same message, for example on every incoming event,
            // produce only one warning.
            if (!_errors.Contains(errorMessage))
            {
                _logger.LogWarning("{msg}", errorMessage);
                _errors.Add(errorMessage);
            }
        }

        private class TemplatedSelroLixActionMappingContext : IGCoreActionMappingContext
        {
            private readonly TemplatedSelroLixActionMapping _mapping;
            private readonly ScriptObject _scriptGlobals;
            private readonly Action<string> _errorHandler;

            public TemplatedSelroLixActionMappingContext(TemplatedSelroLixActionMapping mapping, DataNode.Group data, Action<string> errorHandler)
            {
                _mapping = mapping;

                var dataConversionVisitor = new ScriptObjectConverterVisitor();
                // If the visitor's result is not a ScriptObject, "data" is an empty object
                // instead.
                dataConversionVisitor.Visit(data);

                // BuiltinFunctions serves as the global object, so templates can call Scriban's
                // standard functions alongside data.
                _scriptGlobals = new BuiltinFunctions();
                _scriptGlobals.Add("data", dataConversionVisitor.Object as ScriptObject ?? new ScriptObject());
                _errorHandler = errorHandler;
            }

            public bool ConditionMatches()
            {
                if (_mapping._template.Condition == null)
                {
                    return true;
                }

                // Only a boolean true counts as a match. Null and truthy non-boolean results such
                // as 1 or "yes" give false, because a boxed 1 does not equal true.
                return _mapping._template.Condition.Evaluate(_scriptGlobals)?.Equals(true) ?? false;
            }

            public Task<string> MapToActionStringAsync()
            {
                // Results follow the order of the action's own parameters. Template entries whose
                // names are not action parameters are never evaluated.
                var parameters = new List<KeyValuePair<string, object>>();

                foreach (ActionParameterInfo param in _mapping._action.Parameters)
                {
                    try
                    {
                        if (!_mapping._template.Parameters.TryGetValue(param.Name, out var parameterTemplate))
                        {
                            continue;
                        }

                        // This is the same object as _scriptGlobals, so imports and enum constants
                        // accumulate across parameters and across calls on this context.
                        var builtin = _scriptGlobals;
                        builtin.Import(typeof(ArrayFunctions));

                        // Constants are set read-only so templates cannot reassign them.
                        foreach (var enumValue in param.EnumValues)
                        {
                            // Enum values are exposed as "__" + name.
                            builtin.SetValue(TemplateModelConverter.EnumConstantPrefix + enumValue.Name, enumValue.Value, true);
                        }

                        // The match ignores case, so "Type" and "TYPE" are renamed too.
                        var renamer = new MemberRenamerDelegate(mi =>
                        {
                            // Hack: "type" is a keyword in Liquid, so we introduce a special "type" predicate. 
                            return string.Equals(mi.Name, "type", System.StringComparison.OrdinalIgnoreCase) ? "__internal_type__" : mi.Name;
                        });
                        var context = new TemplateContext(builtin)
                        {
                            MemberRenamer = renamer
                        };
                        // The matching PopGlobal in finally keeps the global stack balanced even
                        // if evaluation throws.
                        context.PushGlobal(builtin);

                        try
                        {
                            var ret = parameterTemplate.Template.Evaluate(context);

                            // A null result leaves the parameter out rather than passing it as
                            // null.
                            if (ret != null)
                            {
                                parameters.Add(new KeyValuePair<string, object>(param.Name, ret));
                            }
                        }
                        finally
                        {
                            context.PopGlobal();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing parameter is reported and skipped. The remaining parameters
                        // are still evaluated, and the action string is still generated from them.
                        _errorHandler(ex.Message);
                    }
                }

                // The condition is not checked here, so callers call ConditionMatches first if
                // they need it.
                return _mapping._action.GenerateActionStringAsync(_mapping._channels, parameters);
            }
        }
    }
}
