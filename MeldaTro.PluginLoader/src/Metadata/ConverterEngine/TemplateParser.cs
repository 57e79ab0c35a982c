/*
 * Turns XML template files from a file provider into a tree of ConverterNode objects plus
 * instructions, and wraps them in a Converter. Elements in the engine namespace are instructions:
 * include, lookup, variables, output, grouping and templates. Any other element becomes an element
 * converter that matches by name and literal attributes, and binds attributes whose values start
 * with '#'. Each file path is parsed once and cached, and a set of paths still being parsed
 * catches include cycles. Binding text has the form "#Converter" followed by a variable target
 * "(name.prop)" or an output target "[a.b]".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using MeldaTro.PluginLoader.Metadata.ConverterEngine.Instructions;
using MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;
using MeldaTro.PluginLoader.Metadata.ValueBindings;
using MeldaTro.PluginLoader.Metadata.ValueConverters;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine;

public class TemplateParser
{
    /// <summary>
    /// Namespace that marks instruction elements and engine attributes such as BindContent;
    /// attributes in it are left out of literal matching.
    /// </summary>
    private const string ConverterEngineNamespaceName = "alvezo-converter-engine";

    /// <summary>
    /// Maps the converter names used in bindings such as "#Int(v.x)" and in Output attribute names
    /// to converter instances; lookup uses the default case-sensitive string comparer.
    /// </summary>
    private static readonly Dictionary<string, IValueConverter> ValueConverters = new()
    {
        ["DateTime"] = DateTimeConverter.Instance,
        ["DateTimeLocal"] = DateTimeLocalConverter.Instance,
        ["DateTimeUtc"] = DateTimeUtcConverter.Instance,
        ["Bool"] = BoolValueConverter.Instance,
        ["String"] = StringValueConverter.Instance,
        ["Int"] = IntValueConverter.Instance,
        ["Float"] = FloatValueConverter.Instance,
        ["TransformedAxisX"] = TransformedAxisX.Instance,
        ["TransformedAxisY"] = TransformedAxisY.Instance,
        ["OnvifTopic"] = OnvifTopicConverter.Instance,
        ["OnvifObjectId"] = OnvifObjectIdConverter.Instance,
        ["OnvifVideoSource"] = OnvifVideoSourceConverter.Instance,
        ["IntRangeMinMax"] = IntRangeMinMaxConverter.Instance,
        ["NormalizedString"] = NormalizedStringConverter.Instance,
        ["EventSource"] = EventSourceConverter.Instance,
        ["EventState"] = EventStateConverter.Instance,
        ["ClassTypes"] = ClassTypeConverter.Instance
    };
        
    readonly IFileProvider _fileProvider;
    private readonly ILogger _logger;
    /// <summary>
    /// Paths whose parse has started but not finished; a path seen here again means a template
    /// includes itself directly or indirectly.
    /// </summary>
    private readonly HashSet<string> _currentlyParsing = [];
    /// <summary>
    /// Node arrays keyed by the trimmed reference path, so a file included from several places is
    /// built once and the same nodes are returned each time.
    /// </summary>
    private readonly Dictionary<string, ConverterNode[]> _builtConverters = new();
    /// <summary>
    /// Shared VariableTarget per (name, prop) pair, so SetVariable assignments and references
    /// parsed through ParseVariableReference point at the same instance.
    /// </summary>
    private readonly Dictionary<(string name, string prop), VariableTarget> _variableReferences = new();

    public TemplateParser(IFileProvider fileProvider, ILogger logger)
    {
        _fileProvider = fileProvider;
        _logger = logger;
    }

    public Converter ParseConverter(params string[] templateFiles)
    {
        // All root files share this one instruction container; SelectMany is deferred, so the
        // files are read only when the node sequence is enumerated.
        var instr = new InstructionContainer();
        var nodes = templateFiles.SelectMany(filePath => BuildNodeConverter(instr, filePath));
        return new Converter(instr, nodes, _logger);
    }

    IEnumerable<ConverterNode> BuildNodeConverter(IInstructionContainer instructionContainer, string referenceName)
    {
        // TrimStart removes every leading dot and slash, e.g. "./Event.xml" becomes "Event.xml"
        // and "../x" becomes "x", so the path is relative to the provider root and the cache key
        // is consistent.
        referenceName = referenceName.TrimStart('.', '/', '\\'); // paths have to be zero-anchored

        var info = _fileProvider.GetFileInfo(referenceName);
        return BuildNodeConverter(instructionContainer, referenceName, info);
    }

    IEnumerable<ConverterNode> BuildNodeConverter(IInstructionContainer instructionContainer, string referenceName, IFileInfo info)
    {
        // Existence is checked before the cache, so a missing file throws even if a same-named
        // entry exists.
        if (!info.Exists)
        {
            throw new FileNotFoundException("template file not found", referenceName);
        }

        if (_builtConverters.TryGetValue(referenceName, out var converter))
        {
            return converter;
        }

        // E.g. A includes B and B includes A: building B reaches A while A is still in the set. A
        // file that has already finished building was returned from the cache above and does not
        // trip this check.
        if (_currentlyParsing.Contains(referenceName))
        {
            throw new Exception("Circular dependency detected. Currently parsing templates: " + string.Join(", ", _currentlyParsing));
        }
        
        using var stream = info.CreateReadStream();
        using var reader = new StreamReader(stream);
        var xml = XDocument.Parse(reader.ReadToEnd());

        _currentlyParsing.Add(referenceName);
        // ToArray forces the whole recursive build while the path is still in the in-progress set;
        // a deferred sequence (such as a Fragment's) would otherwise run nested includes after
        // Remove and slip past cycle detection.
        converter = BuildNodeConverter(instructionContainer, xml).ToArray();
        _currentlyParsing.Remove(referenceName);
        _builtConverters.Add(referenceName, converter);
        return converter;
    }
        
    /// <summary>
    /// Builds one LookupNode from every file in a directory with the given extension; each file
    /// must produce only keyed templates, and these are collected by their Key for the node to
    /// select from using the key variable.
    /// </summary>
    IEnumerable<ConverterNode> BuildLookupNode(IInstructionContainer instructionContainer, XElement template)
    {
        var dirAttr = template.Attribute("dir")
                      ?? throw new Exception("the dir attribute is required for instruction LookupTemplate");
        var extAttr = template.Attribute("ext")
                      ?? throw new Exception("the ext attribute is required for instruction LookupTemplate");
        var keyAttr = template.Attribute("key")
                      ?? throw new Exception("the key attribute is required for instruction LookupTemplate");

        IVariableTarget keyTarget;
        try
        {
            // The key is wrapped in parentheses so a value like "evt.type" parses as the variable
            // target "(evt.type)"; a result that is not an IVariableTarget fails the cast and is
            // rewrapped by the catch below.
            keyTarget = (IVariableTarget)ParseTarget($"({keyAttr.Value})".AsSpan());
        }
        catch (Exception ex)
        {
            throw new Exception("could not parse key for instruction LookupTemplate", ex);
        }
                
        // Trimmed the same way as include paths, so the directory is relative to the provider
        // root.
        var dir = dirAttr.Value.TrimStart('.', '/', '\\');

        var dict = new Dictionary<object, IKeyedTemplate>();

        foreach (var fileInfo in _fileProvider.GetDirectoryContents(dir))
        {
            // Plain suffix test on the file name, so an Ext of ".xml" accepts "a.xml".
            if (fileInfo.Name.EndsWith(extAttr.Value))
            {
                // The joined path becomes the cache key, so a file also included elsewhere under
                // the same joined path reuses its built nodes.
                foreach (var subTemplate in BuildNodeConverter(instructionContainer, Path.Join(dir, fileInfo.Name), fileInfo))
                {
                    if (subTemplate is IKeyedTemplate keyedTemplate)
                    {
                        // Dictionary.Add throws when two templates share a key, so keys must be
                        // unique across the directory.
                        dict.Add(keyedTemplate.Key, keyedTemplate);
                    }
                    else
                    {
                        throw new Exception($"template {fileInfo.Name} ({fileInfo.PhysicalPath}) is not a keyed template");
                    }
                }
            }
        }

        return
        [
            new LookupNode(keyTarget, dict)
            {
                // Keyed templates are held in the dictionary, not as children.
                ChildConverters = []
            }
        ];
    }

    IEnumerable<ConverterNode> BuildNodeConverter(IInstructionContainer instructionContainer, XDocument template)
    {
        return template.Root is { } root
            ? BuildNodeConverter(instructionContainer, root)
            : throw new Exception("Template contains no root element");
    }

    /// <summary>
    /// Elements in the engine namespace are dispatched by local name; every other element becomes a
    /// single element converter.
    /// </summary>
    IEnumerable<ConverterNode> BuildNodeConverter(IInstructionContainer instructionContainer, XElement template)
    {
        if (template.Name.NamespaceName == ConverterEngineNamespaceName)
        {
            switch (template.Name.LocalName)
            {
                case "Include":
                {
                    var path = template.Attribute("path") ?? throw new Exception("the path attribute is required");
                    // The path is resolved against the provider root, not against the including
                    // file's folder.
                    return BuildNodeConverter(instructionContainer, path.Value);
                }

                case "IncludeMany":
                    return IncludeMany(instructionContainer, template);
                
                case "LookupTemplate":
                    return BuildLookupNode(instructionContainer, template);

                case "SetVariable":
                    // SetVariable and Output add no nodes; they only register an instruction in
                    // the container passed in, which belongs to the enclosing element or template.
                    instructionContainer.AddEnterInstruction(ParseSetVariable(template));
                    return [];
                
                case "Output":
                    instructionContainer.AddEnterInstruction(ParseOutput(template));
                    return [];

                case "AppendTo":
                {
                    var list = template.Attribute("List");

                    if (list == null)
                    {
                        throw new Exception($"the List attribute is required for AppendTo {template}");
                    }

                    var groupBy = template.Attribute("GroupBy");

                    return
                    [
                        new AppendToConverterNode(
                            new OutputTarget(list.Value.Split('.')),
                            groupBy?.Value
                        )
                        {
                            // Children share the enclosing container, so their instructions
                            // register there, unlike under Template and KeyedTemplate.
                            ChildConverters = template.Elements().SelectMany(
                                e =>
                                    BuildNodeConverter(instructionContainer, e)
                            ).ToArray()
                        }
                    ];
                }

                case "KeyedTemplate":
                {
                    var keyAttr = template.Attribute("key") ?? throw new Exception("the key attribute is required for KeyedTemplate");

                    // Fresh container, so instructions inside this template stay scoped to it.
                    var input = new InstructionContainer();
                    return
                    [
                        new KeyedTemplate(keyAttr.Value, input)
                        {
                            ChildConverters = template.Elements().SelectMany(
                                e => BuildNodeConverter(input, e)
                            ).ToArray()
                        }
                    ];
                }

                case "Template":
                {
                    var input = new InstructionContainer();

                    return
                    [
                        new Template(input)
                        {
                            ChildConverters = template.Elements().SelectMany(
                                e => BuildNodeConverter(input, e)
                            ).ToArray()
                        }
                    ];
                }

                case "Fragment":
                    // Children are spliced into the parent's list with no node of their own; the
                    // result stays deferred until enumerated.
                    return template.Elements().SelectMany(e => BuildNodeConverter(instructionContainer, e));

                case "EventStateScope":
                {
                    return BuildEventStateScope(instructionContainer, template);
                }
                default:
                    throw new Exception($"unknown instruction: {template}");
            }
        }

        return [BuildElementConverter(instructionContainer, template)];
    }

    IEnumerable<ConverterNode> BuildEventStateScope(IInstructionContainer instructionContainer, XElement template)
    {
        return
        [
            new EventStateScopeNode
            {
                // The scope node adds no container of its own; its children register instructions
                // in the enclosing one.
                ChildConverters = template.Elements().SelectMany(
                    e => BuildNodeConverter(instructionContainer, e)
                ).ToArray()
            }
        ];
    }

    /// <summary>
    /// Iterator, so the directory is listed only on enumeration. Unlike LookupTemplate, it uses the
    /// capitalized Dir and Ext attributes and does not trim the directory, and it accepts any node
    /// type from the included files.
    /// </summary>
    IEnumerable<ConverterNode> IncludeMany(IInstructionContainer instructionContainer, XElement template)
    {
        var dirAttr = template.GetRequiredAttribute("Dir");
        var extAttr = template.GetRequiredAttribute("Ext");
        
        foreach (var fileInfo in _fileProvider.GetDirectoryContents(dirAttr.Value))
        {
            if (fileInfo.Name.EndsWith(extAttr.Value))
            {
                foreach (var subTemplate in BuildNodeConverter(instructionContainer, Path.Join(dirAttr.Value, fileInfo.Name), fileInfo))
                {
                    yield return subTemplate;
                }
            }
        }
    }

    IInstruction ParseOutput(XElement template)
    {
        // To is required first; the count check then demands exactly one more attribute, whose
        // name picks the converter, e.g. <Output To="[event.time]" DateTime="(evt.ts)"/>.
        // Namespace declarations on the element count toward the two.
        var to = template.GetRequiredAttribute("To").Value;

        if (template.Attributes().Count() != 2)
        {
            throw new Exception("<Output> requires exactly 2 attributes: To=\"[output target]\" and [value type]=\"[value]\"");
        }

        var targetBinding = ParseTarget(to.AsSpan());
        
        var valueConverterAttribute = template.Attributes().First(e => e.Name != "To");

        if (!ValueConverters.TryGetValue(valueConverterAttribute.Name.LocalName, out var valueConverter))
        {
            throw new Exception($"<Output> value converter {valueConverterAttribute.Name.LocalName} not found:\n{template}");
        }

        var valueExpr = valueConverterAttribute.Value;
        // "(v.x)" is read as a variable reference whose value is converted at run time; any other
        // text, e.g. Int="5", is passed on as a literal.
        if (valueExpr.StartsWith('('))
        {
            // Direct variable reference
            if (ParseTarget(valueExpr.AsSpan()) is not IVariableTarget valueTarget)
            {
                throw new Exception("invalid output value expression: " + valueExpr);
            }

            return new VariableOutputInstruction(targetBinding, valueConverter, valueTarget);
        }

        return new RawOutputInstruction(targetBinding, valueConverter, valueExpr);
    }

    /// <summary>
    /// Each child element assigns one property of the named variable, e.g. &lt;SetVariable
    /// name="v"&gt;&lt;x&gt;1&lt;/x&gt;&lt;/SetVariable&gt; yields target v.x with the raw string
    /// "1".
    /// </summary>
    SetVariableInstruction ParseSetVariable(XElement el)
    {
        var nameAttr = el.Attribute("name") ?? throw new Exception("the name attribute is required");
        var variableName = nameAttr.Value;
                
        var bindings = el.Elements().Select(
            assignEl => (
                target: GetVariableReference(variableName, assignEl.Name.LocalName),
                value: assignEl.Value
            )
        ).ToArray();
        return new SetVariableInstruction(bindings);
    }

    /// <summary>
    /// Get-or-create on the shared table, so repeated lookups of the same pair return one instance.
    /// </summary>
    VariableTarget GetVariableReference(string name, string propName)
    {
        if (!_variableReferences.TryGetValue((name, propName), out var target))
        {
            target = new VariableTarget(name, propName);
            _variableReferences.Add((name, propName), target);
        }

        return target;
    }

    ConverterNode BuildElementConverter(IInstructionContainer instructionContainer, XElement el)
    {
        // BindContentIfText supplies an optional content binding for the element child converter.
        var bindContentIfTextAttr = el.Attribute(XName.Get("BindContentIfText", ConverterEngineNamespaceName));
        var resNode = BuildElementChildConverter(el, bindContentIfTextAttr?.Value);
            
        var bindContentAttr = el.Attribute(XName.Get("BindContent", ConverterEngineNamespaceName));
        // With BindContent the element becomes a value-binding node and resNode is not used.
        if (bindContentAttr != null)
        {
            return BuildElementValueBinding(instructionContainer, el, bindContentAttr.Value);
        }

        return resNode;
    }
        
    /// <summary>
    /// Attribute values that pass IsBinding become bindings; the others, apart from xmlns
    /// declarations and engine-namespace attributes, become literal match values. E.g.
    /// a="#Int(v.x)" is bound, b="##x" must equal "#x", and c="foo" must equal "foo". A
    /// three-character value such as "#ab" is not a binding and matches "ab".
    /// </summary>
    void ParseAttributes(
        XElement el,
        out List<(XName name, string value)> matchAttributes,
        out AttributeBindings boundAttributes)
    {
        matchAttributes = [];
        boundAttributes = new AttributeBindings();

        foreach (var attr in el.Attributes())
        {
            if (IsBinding(attr.Value))
            {
                boundAttributes.Add(
                    attr.Name,
                    ParseBinding(attr.Value)
                );
            }
            else if (!attr.IsNamespaceDeclaration && attr.Name.NamespaceName != ConverterEngineNamespaceName)
            {
                matchAttributes.Add((attr.Name, UnEscapeValue(attr.Value)));
            }
        }
    }

    ElementChildConverter BuildElementChildConverter(XElement el, string bindingExpr = null)
    {
        // Each element gets its own container, so instructions declared among its children attach
        // to this element.
        var instructionContainer = new InstructionContainer();
            
        var contentBinding = bindingExpr != null ? ParseBinding(bindingExpr) : null;

        ParseAttributes(el, out var matchAttributes, out var boundAttributes);

        return new ElementChildConverter(el.Name, matchAttributes, boundAttributes, instructionContainer, contentBinding)
        {
            ChildConverters = el.Elements().SelectMany(e => BuildNodeConverter(instructionContainer, e)).ToArray()
        };
    }

    ElementValueBindingNode BuildElementValueBinding(
        IInstructionContainer instructionContainer,
        XElement el,
        string bindingExpr)
    {
        var binding = ParseBinding(bindingExpr);

        ParseAttributes(el, out var matchAttributes, out var boundAttributes);

        return new ElementValueBindingNode(el.Name, matchAttributes, boundAttributes, binding)
        {
            ChildConverters = el.Elements().SelectMany(e => BuildNodeConverter(instructionContainer, e)).ToArray()
        };
    }

    /// <summary>
    /// E.g. "#Int(v.x)": the text between '#' and the first '[' or '(' is the converter name "Int",
    /// and the rest, "(v.x)", is parsed as the target.
    /// </summary>
    IValueBinding ParseBinding(string attrValue)
    {
        var span = attrValue.AsSpan();

        // shortest bindings have at least 3 chars: "#S("
        if (span.Length < 3 || span[0] != '#')
        {
            throw new ArgumentException("not a binding: " + attrValue);
        }

        var pos = span.IndexOfAny('[', '(');

        // Catches "#(v.x)" and "#[a]", where no converter name comes before the bracket.
        if (pos == 1)
        {
            throw new Exception("no value converter provided");
        }

        var valueConverterName = new string(span[1..pos]);
        if (!ValueConverters.TryGetValue(valueConverterName, out var valueConverter))
        {
            throw new ArgumentException("unknown value converter: " + attrValue);
        }

        {
            return new ValueBinding(ParseTarget(span[pos..]), valueConverter);
        }
    }

    /// <summary>
    /// "(name.prop)" gives a VariableTarget, "(name)" a RawVariableTarget and "[a.b]" an
    /// OutputTarget. The first closing bracket must also be the last character, so "(a)b)" is
    /// rejected.
    /// </summary>
    ITarget ParseTarget(ReadOnlySpan<char> span)
    {
        switch (span[0])
        {
            case '(':
            {
                if (span.IndexOf(')') != span.Length - 1)
                {
                    throw new Exception("binding has to end with )");
                }

                // Splits at the first dot, so "(a.b.c)" gives name "a" and prop "b.c".
                var pos = span.IndexOf('.');
                if (pos == -1)
                {
                    // raw variables
                    return new RawVariableTarget(new string(span[1..^1]));
                }

                // named variable target
                var name = new string(span[1..pos]);
                var prop = new string(span[(pos + 1)..^1]);

                return new VariableTarget(name, prop);
            }
            case '[':
            {
                if (span.IndexOf(']') != span.Length - 1)
                {
                    throw new Exception("binding has to end with ]");
                }

                // "[a.b]" gives segments ["a", "b"], and "[]" gives a single empty segment.
                return new OutputTarget(new string(span[1..^1]).Split('.'));
            }
        }

        throw new Exception("invalid target expression: " + new string(span));
    }

    /// <summary>
    /// parses "[target.prop] converter" 
    /// </summary>
    static IValueBinding ParseOutputConverterBinding(ReadOnlySpan<char> inner)
    {
        // Text directly after ']' names the converter, e.g. "[a.b]Int" uses Int; when ']' is the
        // last character the String converter is used.
        var outputTarget = ParseOutputTarget(inner, out var end);

        IValueConverter converter = StringValueConverter.Instance;
        if (end < inner.Length - 1)
        {
            var converterName = new string(inner[(end + 1)..]);

            if (!ValueConverters.TryGetValue(converterName, out converter))
            {
                throw new Exception("unknown converter: " + converterName);
            }
        }

        return new ValueBinding(outputTarget, converter);
    }

    /// <summary>
    /// Splits the bracketed text on dots into property names. A trailing dot stays on the last
    /// segment, so "[a.b.]" gives ["a", "b."], and "[]" gives an empty list. The out parameter
    /// returns the index of ']' for the caller.
    /// </summary>
    static OutputTarget ParseOutputTarget(ReadOnlySpan<char> expr, out int end)
    {
        if (expr.Length < 1 || expr[0] != '[')
        {
            throw new Exception("targets have to be enclose in [ and ]");
        }

        end = expr.IndexOf(']');

        var tgt = expr[1..end];

        var props = new List<string>();
        while (tgt.Length > 0)
        {
            var dot = tgt.IndexOf('.');
            if (dot == -1 || dot == tgt.Length - 1)
            {
                props.Add(new string(tgt));
                break;
            }

            props.Add(new string(tgt[..dot]));
            tgt = tgt[(dot + 1)..];
        }

        return new OutputTarget(props);
    }

    /// <summary>
    /// Needs a dot before the first ')'; "(v.x)" gives name "v" and prop "x", while "(a.b.c)" gives
    /// prop "b.c". Both parts are interned, and the result comes from the shared table.
    /// </summary>
    VariableTarget ParseVariableReference(ReadOnlySpan<char> expr, out int end)
    {
        if (expr.Length < 1 || expr[0] != '(')
        {
            throw new Exception("variable references have to be enclose in ( and )");
        }

        end = expr.IndexOf(')');

        var dot = expr.IndexOf('.');

        if (dot == -1 || dot > end)
        {
            throw new Exception("variable reference has to contain exactly one dot (.)");
        }

        var name = string.Intern(new string(expr[1..dot]));
        var prop = string.Intern(new string(expr[(dot + 1)..end]));
        
        return GetVariableReference(name, prop);
    }

    bool IsBinding(string expr)
    {
        // More than three characters, starting with '#' but not "##"; a leading "##" escapes a
        // literal value that begins with '#'.
        return expr.Length > 3 && expr[0] == '#' && expr[1] != '#';
    }

    string UnEscapeValue(string v)
    {
        // Removes one leading '#', so "##x" becomes "#x" and "#x" becomes "x"; a lone "#" is kept.
        if (v.Length <= 1 || v[0] != '#') return v;

        return v[1..];
    }

    /// <summary>
    /// Parses the two fixed root templates from a physical directory with a throwaway parser and
    /// returns the keys the resulting Converter reports.
    /// </summary>
    public static List<string> GetAllKeyedTemplateKeys(string templatesPath, ILogger logger)
    {
        var fileProvider = new PhysicalFileProvider(templatesPath);
        var parser = new TemplateParser(fileProvider, logger);
        var converter = parser.ParseConverter("VideoAnalytics.xml", "Event.xml");
        return converter.KeyedTemplateKeys.ToList();
    }
}
