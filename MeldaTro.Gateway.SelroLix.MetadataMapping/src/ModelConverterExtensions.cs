/*
 * Converts internal and protobuf models into the API models: a mapping config becomes an
 * EventMapping, an ActionInfo a SelroLixAction, a parameter a SelroLixActionProperty, and a
 * parameter type the API type enum. The converters nest: ToApiEventMapping calls
 * ToApiSelroLixAction, which calls ToApiSelroLixActionProperty for each parameter, which calls
 * ToApiActionPropertyType. Fields that have no typed slot in the API models travel in
 * AdditionalProperties dictionaries.
 */
using Alvezo.Apis.SelrolixActionMapping;
using MeldaTro.Gateway.SelroLix.ActionMapping.Models;
using MeldaTro.Gateway.Protobuf;

namespace MeldaTro.Gateway.SelroLix;

/// <summary>
/// Provides extension methods for converting between different model representations used within the SelroLix action mapping system.
/// </summary>
/// <remarks>These extension methods simplify the process of transforming internal or protobuf-based models into
/// API-compatible representations, enabling seamless integration between subsystems. All conversion methods are
/// non-destructive and return new instances without modifying the original objects.</remarks>
public static class ModelConverterExtensions
{
    /// <summary>
    /// The ActionInfo comes from the caller, not from the config, and the controllers pass the one
    /// found by config.Action. Each ParameterTemplates entry becomes one ParameterMappings item.
    /// For example, {"Channel": "data.source.channel"} gives one item with ActionParameterName
    /// "Channel" and ParameterTemplateValue "data.source.channel".
    /// </summary>
    public static EventMapping ToApiEventMapping(this TemplatedSelroLixActionMappingConfig config, ActionInfo action) =>
        new()
        {
            Id = config.Id,
            Condition = config.Condition,
            Name = config.Name,
            Active = config.IsEnabled,
            Predefined = config.IsPredefined,
            Action = action.ToApiSelroLixAction(),
            Extensions = config.Extensions,
            ParameterMappings = config.ParameterTemplates.Select(e => new ParameterMappings
            {
                ActionParameterName = e.Key,
                ParameterTemplateValue = e.Value
            }).ToList()
        };

    /// <summary>
    /// Copies Name and converts each parameter. Flags, PlainName, Priority, Description, Code and
    /// Class have no typed API field, so they go into AdditionalProperties under those literal
    /// keys.
    /// </summary>
    public static SelroLixAction ToApiSelroLixAction(this ActionInfo actionInfo) =>
        new()
        {
            Name = actionInfo.Name,
            Properties = actionInfo.Parameters
                .Select(x => x.ToApiSelroLixActionProperty()).ToList(),
            AdditionalProperties = new Dictionary<string, object?>
            {
                { "Flags", actionInfo.Flags },
                { "PlainName", actionInfo.PlainName },
                { "Priority", actionInfo.Priority },
                { "Description", actionInfo.Description },
                { "Code", actionInfo.Code },
                { "Class", actionInfo.Class },
            }
        };

    /// <summary>
    /// PossibleValues lists the enum value names when the parameter has any. When EnumValues is
    /// empty it is null rather than an empty list.
    /// </summary>
    public static SelroLixActionProperty ToApiSelroLixActionProperty(
        this ActionParameterInfo actionParameterInfo) =>
        new()
        {
            Name = actionParameterInfo.Name,
            Type = actionParameterInfo.Type.ToApiActionPropertyType(),
            PossibleValues = actionParameterInfo.EnumValues.Count > 0
                ? actionParameterInfo.EnumValues.Select(x => x.Name).ToList()
                : null,
            AdditionalProperties = new Dictionary<string, object?>
            {
                { "PlainName", actionParameterInfo.PlainName },
                { "Flags", actionParameterInfo.Flags },
                { "Description", actionParameterInfo.Description },
                { "Priority", actionParameterInfo.Priority },
                { "DatabaseFlags", actionParameterInfo.DatabaseFlags },
                { "View", actionParameterInfo.View }
            }
        };

    /// <summary>
    /// Maps each internal type to its API counterpart; TypeBool becomes TypeBoolean and TypeEnumSet
    /// becomes TypeEnumset. Any other value, including an undefined number cast to the enum, falls
    /// back to TypeNull instead of throwing.
    /// </summary>
    public static SelroLixActionPropertyType ToApiActionPropertyType(this ActionParameterType actionParameterType) =>
        actionParameterType switch
        {
            ActionParameterType.TypeBool => SelroLixActionPropertyType.TypeBoolean,
            ActionParameterType.TypeDate => SelroLixActionPropertyType.TypeDate,
            ActionParameterType.TypeDatetime => SelroLixActionPropertyType.TypeDatetime,
            ActionParameterType.TypeEnum => SelroLixActionPropertyType.TypeEnum,
            ActionParameterType.TypeEnumSet => SelroLixActionPropertyType.TypeEnumset,
            ActionParameterType.TypeFlag => SelroLixActionPropertyType.TypeFlag,
            ActionParameterType.TypeFloat => SelroLixActionPropertyType.TypeFloat,
            ActionParameterType.TypeInt16 => SelroLixActionPropertyType.TypeInt16,
            ActionParameterType.TypeInt32 => SelroLixActionPropertyType.TypeInt32,
            ActionParameterType.TypeInt64 => SelroLixActionPropertyType.TypeInt64,
            ActionParameterType.TypeInt8 => SelroLixActionPropertyType.TypeInt8,
            ActionParameterType.TypeNull => SelroLixActionPropertyType.TypeNull,
            ActionParameterType.TypeString => SelroLixActionPropertyType.TypeString,
            _ => SelroLixActionPropertyType.TypeNull,
        };
}
