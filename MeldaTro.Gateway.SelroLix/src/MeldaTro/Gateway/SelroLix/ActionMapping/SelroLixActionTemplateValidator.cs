/*
 * Checks that the variables used in an action template's condition and parameter templates name
 * properties of the event model, and returns diagnostics for each part. The condition and each
 * parameter template are walked by ModelValidationVisitor, with every parameter getting its own
 * message list. Member-access chains are handed to ComplexValidationVisitor, which steps down
 * through the property models as it meets each name. Only parameters that produced messages appear
 * in the summary, and a missing condition gives an empty list.
 */
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Api.Util;
using Scriban.Parsing;
using Scriban.Syntax;

namespace MeldaTro.Gateway.SelroLix.ActionMapping;

public class SelroLixActionTemplateValidator
{
    private readonly ActionInfo _action;
    private readonly IPropertyModel _eventProperties;

    public SelroLixActionTemplateValidator(ActionInfo action, ContainerPropertyModel eventProperties)
    {
        _action = action;
        _eventProperties = eventProperties;
    }

    public DiagnosticSummary Validate(SelroLixActionTemplate template)
    {
        var conditionDiagnostics = new List<DiagnosticMessage>();

        var visitor = new ModelValidationVisitor(_eventProperties, conditionDiagnostics);
        if (template.Condition is not null)
            visitor.Visit(template.Condition.Page);

        var paramDiagnostics = new Dictionary<string, IReadOnlyCollection<DiagnosticMessage>>();
        foreach (var (name, paramTemplate) in template.Parameters)
        {
            var diags = new List<DiagnosticMessage>();
            new ModelValidationVisitor(_eventProperties, diags)
                .Visit(paramTemplate.Template.Page);

            if (diags.Count > 0)
                paramDiagnostics.Add(name, diags);
        }

        return new DiagnosticSummary(conditionDiagnostics, paramDiagnostics);
    }

    public record DiagnosticSummary(IReadOnlyCollection<DiagnosticMessage> Condition, IReadOnlyDictionary<string, IReadOnlyCollection<DiagnosticMessage>> Parameters)
    {
        /// <summary>
        /// True when any message in the condition or in any parameter is an error. All three
        /// factories below create errors.
        /// </summary>
        public bool HasErrors => Condition.Any(e => e.IsError) || Parameters.Any(x => x.Value.Any(e => e.IsError));
    }

    public record DiagnosticMessage(bool IsError, string Message, SourceSpan Span)
    {
        public static DiagnosticMessage InvalidStatement(SourceSpan span)
            => new(true, "invalid statement", span);
        public static DiagnosticMessage InvalidExpression(SourceSpan span)
            => new(true, "invalid expression", span);

        /// <summary>
        /// For a model named Event that lacks foo, the message reads: unknown property: Event has
        /// no property foo.
        /// </summary>
        public static DiagnosticMessage UnknownProperty(string targetModelName, string propertyName, SourceSpan span)
            => new(true, $"unknown property: {targetModelName} has no property {propertyName}", span);
    }

    private class ModelValidationVisitor : ScriptVisitor
    {
        private readonly IPropertyModel _model;
        private readonly List<DiagnosticMessage> _messages;

        public ModelValidationVisitor(IPropertyModel model, List<DiagnosticMessage> messages)
        {
            _model = model;
            _messages = messages;
        }

        /// <summary>
        /// A bare name is looked up only among the model's top-level properties. A miss records an
        /// error at the name's span.
        /// </summary>
        public override void Visit(ScriptVariableGlobal node)
        {
            var name = node.BaseName;
            if (!_model.Properties.TryGetValue(name, out var prop))
            {
                _messages.Add(DiagnosticMessage.UnknownProperty(_model.Name, node.BaseName, node.Span));
                return;
            }
        }

        /// <summary>
        /// This replaces the default walk of member expressions, so their parts are resolved as one
        /// path rather than each as a top-level name. The new visitor adds to this same message
        /// list.
        /// </summary>
        public override void Visit(ScriptMemberExpression node)
        {
            var complexVisitor = new ComplexValidationVisitor(_model, _messages);
            complexVisitor.Visit(node);
        }
    }

    private class ComplexValidationVisitor : ScriptVisitor
    {
        private List<DiagnosticMessage> _messages;
        private IPropertyModel _currentModel;

        public ComplexValidationVisitor(IPropertyModel model, List<DiagnosticMessage> messages)
        {
            _messages = messages;
            _currentModel = model;
        }

        public override void Visit(ScriptVariableGlobal node)
        {
            var name = node.BaseName;
            if (!_currentModel.Properties.TryGetValue(name, out var prop))
            {
                _messages.Add(DiagnosticMessage.UnknownProperty(_currentModel.Name, node.BaseName, node.Span));
                return;
            }

            // Later names in the walk are resolved against the found property's model. After a
            // miss, the model stays where it was.
            _currentModel = prop;
        }
    }
}
