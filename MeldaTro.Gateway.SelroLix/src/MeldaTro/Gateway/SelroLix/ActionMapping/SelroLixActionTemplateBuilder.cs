/*
 * Collects Scriban templates for one action's condition and parameters and hands them out as a
 * single action template. Parse calls may come in any order until Build marks the builder
 * finalized; every call after that throws. Blank templates are accepted and store nothing. A
 * second template for the same slot, an unknown parameter or a parse error returns false and
 * leaves earlier results in place.
 */
using MeldaTro.Gateway.Protobuf;
using Scriban;
using Scriban.Parsing;
using System.Diagnostics.CodeAnalysis;

namespace MeldaTro.Gateway.SelroLix.ActionMapping;

public class SelroLixActionTemplateBuilder
{
    private ActionInfo _action;
    private readonly SelroLixActionTemplate _result;
    private bool _isFinalized;

    private readonly ParserOptions _parserOptions;
    private readonly LexerOptions _lexerOptions;

    public SelroLixActionTemplateBuilder(ActionInfo action)
    {
        _action = action;
        _result = new();

        // Nesting deeper than 64 expressions fails to parse, and float literals become doubles
        // rather than decimals.
        _parserOptions = new()
        {
            LiquidFunctionsToScriban = true,
            ExpressionDepthLimit = 64,
            ParseFloatAsDecimal = false
        };

        // Script-only mode parses the whole text as code, without template delimiters.
        _lexerOptions = new()
        {
            Lang = ScriptLang.Default,
            Mode = ScriptMode.ScriptOnly,
            KeepTrivia = true,
            EnableIncludeImplicitString = false
        };
    }

    public bool TryParseCondition(string template)
    {
        AssertNotFinalized();

        if (string.IsNullOrWhiteSpace(template))
            return true;

        if (_result.Condition is not null)
            return false;

        // On parse errors the condition is cleared, so a later call can still set it.
        _result.Condition = Template.Parse(template, parserOptions: _parserOptions, lexerOptions: _lexerOptions);
        if (_result.Condition is not null && !_result.Condition.HasErrors)
            return true;

        _result.Condition = null;
        return false;
    }

    private void AssertNotFinalized()
    {
        if (_isFinalized)
            throw new InvalidOperationException("already finalized");
    }

    public bool TryParseParameter(string parameter, string template, [MaybeNullWhen(true)] out LogMessageBag messages)
    {
        AssertNotFinalized();

        // Each early return hands back this empty bag; once parsing has run, the parser's own
        // messages replace it.
        messages = new LogMessageBag();

        if (string.IsNullOrWhiteSpace(template))
            return true;

        // The name must match the action definition exactly, including case.
        var reference = _action.Parameters.FirstOrDefault(e => e.Name == parameter);
        if (reference is null)
            return false;

        if (_result.Parameters.ContainsKey(parameter))
            return false;

        var parsed = Template.Parse(template, parserOptions: _parserOptions, lexerOptions: _lexerOptions);
        if (parsed is null)
            return false;

        messages = parsed.Messages;
        if (parsed.HasErrors)
            return false;

        var paramResult = new SelroLixActionParameterTemplate(parsed);
        if (reference.EnumValues.Count > 0)
            paramResult.EnumEntries = reference.EnumValues;

        _result.Parameters.Add(parameter, paramResult);
        return true;
    }

    public SelroLixActionTemplate Build()
    {
        AssertNotFinalized();

        _isFinalized = true;
        return _result;
    }
}
