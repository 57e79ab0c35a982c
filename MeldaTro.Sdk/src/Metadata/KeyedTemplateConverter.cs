/*
 * Builds an instruct:KeyedTemplate element from an ONVIF message description. The key is
 * "[dialect]" followed by the namespace-qualified topic path above the description. The template
 * declares the fixed prefixes and the caller's namespaces, then holds a wsnt:Message wrapping a
 * tt:Message. Source and Data SimpleItems in that message carry "#Type[path]" placeholder values
 * in place of real data. A "tnsaxis" entry in the caller's namespace map switches the dialect to
 * the OASIS Simple one and adds an empty ProducerReference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MeldaTro.Sdk.Metadata;

public static class KeyedTemplateConverter
{
    /// <summary>
    /// The tt, wsnt, wsa5 and instruct prefixes are always declared here, so entries for them in the
    /// caller's namespace map are skipped below.
    /// </summary>
    private static readonly XNamespace tt = "http://www.onvif.org/ver10/schema";
    private static readonly XNamespace wsnt = "http://docs.oasis-open.org/wsn/b-2";
    private static readonly XNamespace wsa5 = "http://www.w3.org/2005/08/addressing";
    private static readonly XNamespace instruct = "alvezo-converter-engine";
    /// <summary>
    /// This string is compared by value with the chosen dialect to decide whether ProducerReference
    /// is emitted.
    /// </summary>
    private static string oasisOpenDialect = "http://docs.oasis-open.org/wsn/t-1/TopicExpression/Simple";

    //  Map of nostandard itemnames => conversion functions
    private static readonly Dictionary<string, Func<string, string>> SourceConversions = new()
    {
        { "VideoSourceConfigurationToken", _ => "#OnvifVideoSource[source.video]" },
        { "VideoSource", _ => "#OnvifVideoSource[source.video]" },
        { "Source", _ => "#OnvifVideoSource[source.video]" },
        { "VideoSourceToken", _ => "#OnvifVideoSource[source.video]" },
        { "VideoAnalyticsConfigurationToken", _ => "#String[rule.configuration]" },
        { "Rule", _ => "#String[rule.name]" },
    };

    /// <summary>
    /// "State" is the only entry that uses the extension name. Extension "MotionAlarm" gives
    /// "#EventState[motionAlarm.detected]".
    /// </summary>
    private static readonly Dictionary<string, Func<string, string>> DataConversions = new()
    {
        {
            "ObjectId", _ => "#OnvifObjectId[object.id]"
        },
        { "State", ext => $"#EventState[{FirstCharToLower(ext)}.detected]" }
    };

    public static XElement ConvertFromXml(XElement messageDescription, out string extensionName,
        Dictionary<string, string> namespaces)
    {
        if (messageDescription == null)
            throw new ArgumentNullException(nameof(messageDescription));

        // Source and Data are looked up only as direct children in the tt namespace; elements in
        // another namespace are not found.
        var xSource = messageDescription.Element(tt + "Source");
        var xData = messageDescription.Element(tt + "Data");

        // At least one must exist; the missing one is still written later as an empty element.
        if (xSource == null && xData == null)
            throw new ArgumentException("Invalid message description: missing Source and Data element.");


        extensionName = GetExtensionName(messageDescription);

        var topicDialect = String.Empty;
        // The lookup uses the exact key "tnsaxis". A null map throws NullReferenceException here.
        if (namespaces.ContainsKey("tnsaxis"))
        {
            topicDialect = oasisOpenDialect;
        }
        else
        {
            topicDialect = GetTopicDialect(messageDescription);
        }

        var topicPath = BuildQualifiedTopicPath(messageDescription);
        // For example, the ConcreteSet dialect with path "{ns}RuleEngine/{ns}Motion" gives
        // "[...ConcreteSet]{ns}RuleEngine/{ns}Motion".
        var topicKey = "["+ topicDialect + "]" + topicPath;

        var keyedTemplate = new XElement(instruct + "KeyedTemplate",
            new XAttribute("key", topicKey),
            new XAttribute(XNamespace.Xmlns + "instruct", instruct),
            new XAttribute(XNamespace.Xmlns + "tt", tt),
            new XAttribute(XNamespace.Xmlns + "wsnt", wsnt),
            new XAttribute(XNamespace.Xmlns + "wsa5", wsa5)
        );
        
        foreach (var kvp in namespaces)
        {
            // An empty or whitespace key is declared as the literal prefix "default", not as a
            // default namespace.
            var prefix = string.IsNullOrWhiteSpace(kvp.Key) ? "default" : kvp.Key;
            if (prefix != "tt" && prefix != "wsnt" && prefix != "wsa5" && prefix != "instruct")
            {
                // "wsa5" is in the skip list, so a caller entry with that prefix does not add a
                // second declaration of it.
                keyedTemplate.Add(new XAttribute(XNamespace.Xmlns + prefix, kvp.Value));
            }
        }

        // UtcTime holds a placeholder string, not a timestamp. The Key element is always added and
        // always empty.
        var msgProp = new XElement(tt + "Message", new XAttribute("UtcTime", "#DateTimeLocal[time.local]"));
        msgProp.Add(new XElement(tt + "Key"));

        if (xSource != null)
        {
            var sourceItems = GenerateItems(xSource, extensionName, SourceConversions);
            msgProp.Add(new XElement(tt + "Source", sourceItems));
        }
        else
        {
            msgProp.Add(new XElement(tt + "Source"));
        }

        if (xData != null)
        {
            var dataItems = GenerateItems(xData, extensionName, DataConversions);
            msgProp.Add(new XElement(tt + "Data", dataItems));
        }
        else
        {
            msgProp.Add(new XElement(tt + "Data"));
        }

        // GetTopicDialect always returns ConcreteSet, so this branch runs only when the map has
        // "tnsaxis". ProducerReference is added before Message, so it comes first in document
        // order.
        if (topicDialect == oasisOpenDialect)
        {
            // Add empty ProducerReference element
            keyedTemplate.Add(new XElement(wsnt + "ProducerReference",
                new XElement(wsa5 + "Address")
            ));
        }

        keyedTemplate.Add(new XElement(wsnt + "Message", msgProp));

        return keyedTemplate;
    }

    private static IEnumerable<XElement> GenerateItems(XElement parent, string extensionName,
        Dictionary<string, Func<string, string>> conversions)
    {
        // Only direct tt:SimpleItemDescription children are read, and output follows their
        // document order.
        foreach (var item in parent.Elements(tt + "SimpleItemDescription"))
        {
            // A missing Name becomes "", which matches no conversion. With extension "X" and no
            // Type, that gives "#String[x.]".
            var itemName = item.Attribute("Name")?.Value ?? "";
            string valueStr;

            if (conversions.TryGetValue(itemName, out var conversionFunc))
            {
                valueStr = conversionFunc(extensionName);
            }
            else
            {
                var templateType = GetTemplateType(item.Attribute("Type")?.Value ?? "xsd:string");
                // For extension "MotionAlarm" and item "IsMotion" of type "xsd:boolean", this
                // gives "#Bool[motionAlarm.isMotion]".
                valueStr = $"#{templateType}[{FirstCharToLower(extensionName)}.{FirstCharToLower(itemName)}]";
            }

            yield return new XElement(tt + "SimpleItem",
                new XAttribute("Name", itemName),
                new XAttribute("Value", valueStr)
            );
        }
    }

    private static string GetTemplateType(string xsdType)
    {
        // The XSD names that the extension schema reads as Int, Float or Bool bind the same way;
        // every other type falls back to String.
        return xsdType switch
        {
            "xsd:int" or "xsd:integer" => "Int",
            "xsd:float" => "Float",
            "xsd:bool" or "xsd:boolean" => "Bool",
            "xsd:string" => "String",
            _ => "String"
        };
    }

    private static string GetExtensionName(XElement messageDescription)
    {
        // Only the parent's local name is used, so its namespace is dropped. A description with no
        // parent gives "UnknownExtension".
        return messageDescription.Parent?.Name.LocalName ?? "UnknownExtension";
    }

    /// <summary>
    /// Walks up from the description's parent, which makes the description itself not part of the
    /// path. It stops at the first ancestor whose local name is "root", in any namespace. Without
    /// such an ancestor, the topmost element is included. Namespaced names are written as
    /// "{namespace}name".
    /// </summary>
    private static string BuildQualifiedTopicPath(XElement messageDescription)
    {
        var parts = new List<string>();
        var current = messageDescription.Parent;

        // Walk up until we’re no longer inside the root element
        while (current != null && current.Name.LocalName != "root")
        {
            var ns = current.Name.NamespaceName;
            var name = current.Name.LocalName;

            var qualified = string.IsNullOrEmpty(ns) ? name : $"{{{ns}}}{name}";
            // Each ancestor is inserted at the front, so the path reads from the root side down to
            // the parent.
            parts.Insert(0, qualified);  // we're walking from child to parent

            current = current.Parent;
        }

        return string.Join("/", parts);
    }

    /// <summary>
    /// The argument is ignored; the same ConcreteSet dialect is always returned.
    /// </summary>
    private static string GetTopicDialect(XElement messageDescription)
    {
        var dialect = "http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet";
        return dialect;
    }

    private static string FirstCharToLower(string input) =>
        string.IsNullOrEmpty(input) || char.IsLower(input[0]) ? input : char.ToLowerInvariant(input[0]) + input.Substring(1);
}
