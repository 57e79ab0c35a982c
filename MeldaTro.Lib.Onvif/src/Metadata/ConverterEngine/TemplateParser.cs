/*
 * Turns XML template files, read through a file provider, into a tree of converter nodes plus the
 * enter instructions attached to them. Elements in the Namespaces.gbc namespace are instructions:
 * includes, lookups, variables, outputs and scopes. Every other element becomes an element
 * converter that matches by name and literal attributes and binds '#'-prefixed attribute values. A
 * binding names a value converter from a fixed table, followed by a target: an output path in [ ]
 * or a variable in ( ). Built files are cached by path for the parser's lifetime, and a set of
 * files under construction catches circular includes.
 */
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Instructions;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes.KeyResolve;
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;
using MeldaTro.Lib.Onvif.Metadata.ValueConverters;
using System.Xml.Linq;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

public class TemplateParser
{
	/// <summary>
	/// Converter names as written after '#' in a binding, or as the value attribute's name in
	/// Output. Keys are case-sensitive under the default string comparer.
	/// </summary>
	private static readonly Dictionary<string, IValueConverter> ValueConverters = new()
	{
		["DateTime"] = DateTimeConverter.Instance,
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
		["ClassTypes"] = ClassTypeConverter.Instance,
	};

	private readonly Microsoft.Extensions.FileProviders.IFileProvider _fileProvider;
	private readonly Microsoft.Extensions.Logging.ILogger _logger;

	/// <summary>
	/// Holds the files whose build is in progress. Meeting one of them again before its build ends
	/// means an include cycle.
	/// </summary>
	private readonly HashSet<string> _currentlyParsing = new();
	/// <summary>
	/// Built nodes per trimmed file path. A file included again returns this same array, and the
	/// instructions it registered during its first build are not added again to the new container.
	/// </summary>
	private readonly Dictionary<string, ConverterNode[]> _builtConverters = new();
	/// <summary>
	/// Gives every SetVariable assignment on the same (variable, property) pair one shared
	/// VariableTarget instance.
	/// </summary>
	private readonly Dictionary<(string variableName, string propertyName), VariableTarget> _variableReferences = new();

	public TemplateParser(Microsoft.Extensions.FileProviders.IFileProvider fileProvider,
		Microsoft.Extensions.Logging.ILogger logger)
	{
		_fileProvider = fileProvider;
		_logger = logger;
	}

	/// <summary>
	/// All listed files share one top-level instruction container. SelectMany is lazy, so the files
	/// are read and built when the node sequence is enumerated, not in this call.
	/// </summary>
	public Converter ParseConverter(params string[] templateFiles)
	{
		var instr = new InstructionContainer();
		var nodes = templateFiles.SelectMany(filePath => BuildNodeConverter(instr, filePath));
		return new Converter(instr, nodes, _logger);
	}

	private IEnumerable<ConverterNode> BuildNodeConverter(IInstructionContainer instructionContainer,
		string referenceName)
	{
		// All leading dots and slashes are stripped, so "./a.xml", "../a.xml" and "/a.xml" all
		// resolve and cache as "a.xml".
		referenceName = referenceName.TrimStart('.', '/', '\\');
		var info = _fileProvider.GetFileInfo(referenceName);
		return BuildNodeConverter(instructionContainer, referenceName, info);
	}

	private IEnumerable<ConverterNode> BuildNodeConverter(IInstructionContainer instructionContainer,
		string referenceName,
		IFileInfo info)
	{
		if (!info.Exists)
		{
			throw new FileNotFoundException("template file not found", referenceName);
		}

		if (!_builtConverters.TryGetValue(referenceName, out var templateNodes))
		{
			// A file that is not cached yet but is still in progress is being included from inside
			// its own build chain.
			if (_currentlyParsing.Contains(referenceName))
			{
				throw new Exception("Circular dependency detected. Currently parsing templates: " +
				                    string.Join(", ", _currentlyParsing));
			}

			using var stream = info.CreateReadStream();
			using var reader = new StreamReader(stream);
			var template = XDocument.Parse(reader.ReadToEnd());
			// The name is marked before building, and ToArray forces the nested build while it is
			// still marked. A lazy sequence would build the children later, outside the cycle
			// check.
			_currentlyParsing.Add(referenceName);
			templateNodes = BuildNodeConverter(instructionContainer, template).ToArray();
			_currentlyParsing.Remove(referenceName);
			// The lookup above found no entry, so this Add does not collide.
			_builtConverters.Add(referenceName, templateNodes);
		}

		return templateNodes;
	}

	/// <summary>
	/// Builds one LookupNode from every file in dir whose name ends with ext. Each top-level node
	/// of those files must be a keyed template, and its Key indexes the dictionary.
	/// </summary>
	private IEnumerable<ConverterNode> BuildLookupNode(IInstructionContainer instructionContainer, XElement template)
	{
		XAttribute? dirAttr = template.Attribute("dir");
		if (dirAttr is null)
		{
			throw new Exception("the dir attribute is required for instruction LookupTemplate");
		}

		XAttribute? extAttr = template.Attribute("ext");
		if (extAttr is null)
		{
			throw new Exception("the ext attribute is required for instruction LookupTemplate");
		}

		XAttribute? keyAttr = template.Attribute("key");
		if (keyAttr is null)
		{
			throw new Exception("the key attribute is required for instruction LookupTemplate");
		}

		IVariableTarget keyTarget;
		try
		{
			// The key is written without parentheses: key="ev.source" becomes "(ev.source)", which
			// ParseTarget reads as variable ev, property source. A result that is not an
			// IVariableTarget fails the cast and is rethrown with this message.
			keyTarget = (IVariableTarget)ParseTarget($"({keyAttr.Value})");
		}
		catch (Exception ex)
		{
			throw new Exception("could not parse key for instruction LookupTemplate", ex);
		}

		var dir = dirAttr.Value.TrimStart('.', '/', '\\');
		var keyedTemplates = new Dictionary<object, IKeyedTemplate>();

		foreach (var info in _fileProvider.GetDirectoryContents(dir))
		{
			if (info.Name.EndsWith(extAttr.Value))
			{
				foreach (var templateNode in BuildNodeConverter(instructionContainer, Path.Join(dir, info.Name), info))
				{
					if (templateNode is IKeyedTemplate keyedTemplate)
					{
						// Dictionary.Add throws when two keyed templates share a key.
						keyedTemplates.Add(keyedTemplate.Key, keyedTemplate);
					}
					else
					{
						throw new Exception($"template {info.Name} ({info.PhysicalPath}) is not a keyed template");
					}
				}
			}
		}

		// The lookup node has no children of its own; what it does comes from the keyed templates.
		return new[] { new LookupNode(keyTarget, keyedTemplates) { ChildConverters = Array.Empty<ConverterNode>() } };
	}

	private IEnumerable<ConverterNode> BuildNodeConverter(IInstructionContainer instructionContainer,
		XDocument template)
	{
		if (template.Root is { } root)
		{
			return BuildNodeConverter(instructionContainer, root);
		}

		throw new Exception("Template contains no root element");
	}

	private IEnumerable<ConverterNode> BuildNodeConverter(IInstructionContainer instructionContainer,
		XElement template)
	{
		// Only elements in the Namespaces.gbc namespace are instructions. Anything else falls
		// through to an element converter.
		if (template.Name.NamespaceName == Namespaces.gbc)
		{
			switch (template.Name.LocalName)
			{
				case "Include":
					return template.Attribute("path") is { } pathAttr ? BuildNodeConverter(instructionContainer, pathAttr.Value) : throw new Exception("the path attribute is required");
				case "IncludeMany":
					return IncludeMany(instructionContainer, template);
				case "LookupTemplate":
					return BuildLookupNode(instructionContainer, template);
				// SetVariable and Output produce no node. They register an enter instruction on
				// the enclosing container instead.
				case "SetVariable":
					instructionContainer.AddEnterInstruction(ParseSetVariable(template));
					return Array.Empty<ConverterNode>();
				case "Output":
					instructionContainer.AddEnterInstruction(ParseOutput(template));
					return Array.Empty<ConverterNode>();
				case "AppendTo":
					{
						// List is a dot path split into segments, so "Objects.Items" becomes
						// ["Objects", "Items"]. GroupBy is optional and is passed through as null
						// when absent.
						var listAttr = template.Attribute("List")
							?? throw new Exception($"the List attribute is required for AppendTo {template}");
						var groupAttr = template.Attribute("GroupBy");

						return new[]
						{
							new AppendToConverterNode(
								new OutputTarget(listAttr.Value.Split('.')),
								groupAttr?.Value)
							{
								// Children share the enclosing instruction container, so
								// instructions inside AppendTo register with the outer scope.
								ChildConverters = template
									.Elements()
									.SelectMany(e => BuildNodeConverter(instructionContainer, e))
									.ToArray()
							}
						};
					}
				case "KeyedTemplate":
					if (template.Attribute("key") is not { } keyAttr)
					{
						throw new Exception("the key attribute is required for KeyedTemplate");
					}

					// KeyedTemplate and Template each open their own container, so instructions
					// inside them stay with that template.
					var keyedInstrContainer = new InstructionContainer();
					{
						return new[]
						{
							new Nodes.KeyedTemplate(keyAttr.Value, keyedInstrContainer)
							{
								ChildConverters = template
									.Elements()
									.SelectMany(e => BuildNodeConverter(keyedInstrContainer, e))
									.ToArray()
							}
						};
					}
				case "Template":
				{
					var templateInstrContainer = new InstructionContainer();
					return new[]
					{
						new Nodes.Template(templateInstrContainer)
						{
							ChildConverters = template
								.Elements()
								.SelectMany(e => BuildNodeConverter(templateInstrContainer, e))
								.ToArray()
						}
					};
				}
				// Fragment only groups elements: its children are spliced lazily into the parent's
				// list and use the same container.
				case "Fragment":
					return template
						.Elements()
						.SelectMany(e => BuildNodeConverter(instructionContainer, e));
				case "EventStateScope":
					return BuildEventStateScope(instructionContainer, template);
				default:
					throw new Exception($"unknown instruction: {template}");
			}
		}
		
		// A non-instruction element always yields exactly one node.
		return new[] { BuildElementConverter(instructionContainer, template) };
	}

	private IEnumerable<ConverterNode> BuildEventStateScope(IInstructionContainer instructionContainer, XElement template)
	{
		return new[]
		{
			new EventStateScopeNode
			{
				ChildConverters = template.Elements().SelectMany(e => BuildNodeConverter(instructionContainer, e)).ToArray()
			}
		};
	}

	/// <summary>
	/// An iterator, so the directory is listed and files are built only as the result is
	/// enumerated. Dir is passed to the file provider as written, and the joined path is the cache
	/// key.
	/// </summary>
	private IEnumerable<ConverterNode> IncludeMany(IInstructionContainer instructionContainer, XElement template)
	{
		var dirAttr = template.GetRequiredAttribute("Dir");
		var extAttr = template.GetRequiredAttribute("Ext");

		foreach (var file in _fileProvider.GetDirectoryContents(dirAttr.Value))
		{
			if (file.Name.EndsWith(extAttr.Value))
			{
				foreach (var converter in BuildNodeConverter(instructionContainer, Path.Join(dirAttr.Value, file.Name), file))
				{
					yield return converter;
				}
			}
		}
	}

	/// <summary>
	/// Output takes To plus exactly one more attribute whose local name picks the converter, as in
	/// &lt;gbc:Output To="[Event.Topic]" OnvifTopic="(ev.topic)"/&gt;. A value starting with '(' is
	/// read from a variable; anything else is a fixed literal.
	/// </summary>
	private IInstruction ParseOutput(XElement template)
	{
		string toValue = template.GetRequiredAttribute("To").Value;

		// Attributes() also returns namespace declarations, so an xmlns on this element counts
		// toward the two.
		if (template.Attributes().Count() != 2)
		{
			throw new Exception("<Output> requires exactly 2 attributes: To=\"[output target]\" and [value type]=\"[value]\"");
		}

		var to = ParseTarget(toValue);
		
		var valueAttr = template.Attributes().First(e => e.Name != "To");
		if (!ValueConverters.TryGetValue(valueAttr.Name.LocalName, out var valueConverter))
		{
			throw new Exception($"<Output> value converter {valueAttr.Name.LocalName} not found:\n{template}");
		}

		var value = valueAttr.Value;
		if (value.StartsWith('('))
		{
			var variableTarget = ParseTarget(value) as IVariableTarget
			                     ?? throw new Exception("invalid output value expression: " + value);
			return new VariableOutputInstruction(to, valueConverter, variableTarget);
		}
		else
		{
			return new RawOutputInstruction(to, valueConverter, value);
		}
	}

	/// <summary>
	/// Each child element is one assignment: its local name is the property and its text is the
	/// value. For example, &lt;gbc:SetVariable
	/// name="ev"&gt;&lt;source&gt;cam&lt;/source&gt;&lt;/gbc:SetVariable&gt; yields ((ev, source),
	/// "cam").
	/// </summary>
	private SetVariableInstruction ParseSetVariable(XElement el)
	{
		var variableNameAttr = el.Attribute("name");
		if (variableNameAttr is null)
		{
			throw new Exception("the name attribute is required");
		}

		string variableName = variableNameAttr.Value;

		return new SetVariableInstruction(el
			.Elements()
			.Select(assignEl =>
			{
				return (
					GetVariableReference(variableName, assignEl.Name.LocalName),
					assignEl.Value
				);
			})
			.ToArray());
	}

	/// <summary>
	/// Returns the stored target for the pair, creating and storing it on the first request.
	/// </summary>
	private VariableTarget GetVariableReference(string name, string propName)
	{
		if (!_variableReferences.TryGetValue((name, propName), out var variableTarget))
		{
			variableTarget = new VariableTarget(name, propName);
			_variableReferences.Add((name, propName), variableTarget);
		}

		return variableTarget;
	}

	/// <summary>
	/// An element carrying gbc:BindContent binds its own text; otherwise it becomes a container
	/// converter over its child elements.
	/// </summary>
	private ConverterNode BuildElementConverter(IInstructionContainer instructionContainer, XElement el)
	{
		var bindContentAttr = el.Attribute(XName.Get("BindContent",namespaceName: Namespaces.gbc));
		if (bindContentAttr is not null)
		{
			return BuildElementValueBinding(instructionContainer, el, bindContentAttr.Value);
		}

		return BuildElementChildConverter(el);
	}

	/// <summary>
	/// Splits attributes into bindings and literal match conditions. Namespace declarations and
	/// non-binding gbc attributes are dropped. A leading '#' is removed from literals, so "##x"
	/// matches the text "#x".
	/// </summary>
	private void ParseAttributes(XElement el,
		out List<(XName name, string value)> matchAttributes,
		out AttributeBindings boundAttributes)
	{
		matchAttributes = new List<(XName name, string value)>();
		boundAttributes = new AttributeBindings();
		foreach (var attr in el.Attributes())
		{
			if (IsBinding(attr.Value))
			{
				boundAttributes.Add(attr.Name, ParseBinding(attr.Value));
			}
			else if (!attr.IsNamespaceDeclaration && attr.Name.NamespaceName != Namespaces.gbc)
			{
				matchAttributes.Add((attr.Name, UnEscapeValue(attr.Value)));
			}
		}
	}
	
	private ElementChildConverter BuildElementChildConverter(XElement el)
	{
		// Each element gets a fresh container, so instructions among its children register here
		// and run when ElementChildConverter enters this element.
		var instructionContainer = new InstructionContainer();
		ParseAttributes(el, out var matchAttributes, out var boundAttributes);

		return new ElementChildConverter(el.Name, matchAttributes, boundAttributes, instructionContainer)
		{
			ChildConverters = el
				.Elements()
				.SelectMany(e => BuildNodeConverter(instructionContainer, e))
				.ToArray()
		};
	}

	private ElementValueBindingNode BuildElementValueBinding(IInstructionContainer instructionContainer, XElement el, string bindingExpr)
	{
		var binding = ParseBinding(bindingExpr);
		
		ParseAttributes(el, out var matchAttributes, out var boundAttributes);

		// Children use the enclosing container because this node has none of its own.
		return new ElementValueBindingNode(el.Name, matchAttributes, boundAttributes, binding)
		{
			ChildConverters =
				el.Elements().SelectMany(e => BuildNodeConverter(instructionContainer, e)).ToArray()
		};
	}

	/// <summary>
	/// For "#Int[Count]", '[' is found at index 4, the converter name between '#' and it is "Int",
	/// and "[Count]" becomes an OutputTarget. With no '[' or '(', IndexOfAny returns -1 and the
	/// Slice call throws ArgumentOutOfRangeException.
	/// </summary>
	private IValueBinding ParseBinding(string attrValue)
	{
		var expr = attrValue.AsSpan();
		if (expr.Length < 3 || expr[0] != '#')
		{
			throw new ArgumentException("not a binding: " + attrValue);
		}

		int targetStart = expr.IndexOfAny('[', '(');
		if (targetStart == 1)
		{
			throw new Exception("no value converter provided");
		}

		string converterName = new(expr.Slice(1, targetStart - 1));
		if (!ValueConverters.TryGetValue(converterName, out var converter))
		{
			throw new ArgumentException("unknown value converter: " + attrValue);
		}

		var target = ParseTarget(expr[targetStart..]);

		return new ValueBinding(target, converter);
	}
	
	/// <summary>
	/// '(' gives a variable target and '[' gives an output path; the first closing bracket found
	/// must be the last character. "(ev.a.b)" splits at the first dot into variable "ev" and
	/// property "a.b". "(ev)", with no dot, is raw variable access. "[A.B]" becomes ["A", "B"].
	/// </summary>
	private ITarget ParseTarget(ReadOnlySpan<char> span)
	{
		switch (span[0])
		{
			case '(':
				if (span.IndexOf(')') != span.Length - 1)
				{
					throw new Exception("binding has to end with )");
				}

				{
					int dot = span.IndexOf('.');
					if (dot == -1)
					{
						// raw variable access
						return new RawVariableTarget(new string(span[1..^1]));
					}
					string variableName = new string(span[1..dot]);
					return new VariableTarget(variableName, new string(span[(dot + 1)..^1]));
				}
			case '[':
				if (span.IndexOf(']') != span.Length - 1)
				{
					throw new Exception("binding has to end with ]");
				}

				return new OutputTarget(new string(span[1..^1]).Split('.'));
		}

		throw new Exception("invalid target expression: " + new string(span));
	}

	/// <summary>
	/// The converter name follows the closing ']' directly: in "[A]Int", ']' is at index 2 of 6, so
	/// the converter is "Int". When ']' is the last character, the string converter is used.
	/// </summary>
	private static IValueBinding ParseOutputConverterBinding(ReadOnlySpan<char> inner)
	{
		var target = ParseOutputTarget(inner, out var index);

		IValueConverter converter = StringValueConverter.Instance;
		if (index < inner.Length - 1)
		{
			string converterName = new string(inner[(index + 1)..]);
			if (!ValueConverters.TryGetValue(converterName, out converter))
			{
				throw new Exception("unknown converter: " + converterName);
			}
		}

		return new ValueBinding(target, converter);
	}

	/// <summary>
	/// Dots split the path, but a trailing dot stays on the last segment: "[A.B.]" yields "A", then
	/// "B.", because that dot is the final character. An empty "[]" yields no segments.
	/// </summary>
	private static OutputTarget ParseOutputTarget(ReadOnlySpan<char> expr, out int end)
	{
		if (expr.Length < 1 || expr[0] != '[')
		{
			throw new Exception("targets have to be enclose in [ and ]");
		}

		end = expr.IndexOf(']');
		var content = expr[1..end];

		var properties = new List<string>();
		while (content.Length > 0)
		{
			var dot = content.IndexOf('.');
			if (dot == -1 || dot == content.Length - 1)
			{
				properties.Add(new string(content));
				break;
			}
			else
			{
				properties.Add(new string(content.Slice(0, dot)));
				content = content[(dot + 1)..];
			}
		}

		return new OutputTarget(properties);
	}

	/// <summary>
	/// Requires a dot before the closing ')'. Both parts are interned and the target comes from the
	/// shared cache, so "(ev.topic)" gives variable "ev" and property "topic".
	/// </summary>
	private VariableTarget ParseVariableReference(ReadOnlySpan<char> expr, out int end)
	{
		if (expr.Length < 1 || expr[0] != '(')
		{
			throw new Exception("variable references have to be enclose in ( and )");
		}

		end = expr.IndexOf(')');
		var separator = expr.IndexOf('.');

		if (separator == -1 || separator > end)
		{
			throw new Exception("variable reference has to contain exactly one dot (.)");
		}

		var variableName = string.Intern(new string(expr[1..separator]));
		var propName = string.Intern(new string(expr[(separator + 1)..end]));
		return GetVariableReference(variableName, propName);
	}

	/// <summary>
	/// A binding starts with a single '#' and is longer than three characters. A leading "##" marks
	/// an escaped literal instead.
	/// </summary>
	private bool IsBinding(string expr)
	{
		return expr.Length > 3 && expr[0] == '#' && expr[1] != '#';
	}

	/// <summary>
	/// Removes exactly one leading '#'; a lone "#" is returned unchanged.
	/// </summary>
	private string UnEscapeValue(string v)
	{
		if (v.Length > 1 && v[0] == '#')
		{
			return v[1..];
		}

		return v;
	}
}
