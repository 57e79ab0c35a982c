/*
 * Turns an XML message description into an event ExtensionSchema. It finds every
 * SimpleItemDescription element at any depth and adds one property per item, keyed by its Name
 * attribute. Each property is a typed value schema chosen from the item's XSD Type. The schema
 * description is the parent name with its first letter lowered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Alvezo.Metadata;

namespace MeldaTro.Sdk.Metadata;

public class ExtensionSchemaConverter
{
    public static ExtensionSchema ConvertFromXml(XElement messageDescription, string parentName)
    {
        // A null parentName does not throw; FirstCharToLower returns it unchanged, so Description
        // is null.
        if (messageDescription == null)
            throw new ArgumentNullException(nameof(messageDescription));

        var schema = new ExtensionSchema
        {
            Description = FirstCharToLower(parentName),
            IsEvent = true,
            Properties = new Dictionary<string, ISchema>()
        };

        // Find all SimpleItemDescription elements
        var simpleItems = messageDescription
            .Descendants()
            .Where(e => e.Name.LocalName == "SimpleItemDescription");

        foreach (var item in simpleItems)
        {
            // Missing attributes fall back to "Unknown" and "xsd:string", so an incomplete item
            // still yields a string property.
            var name = item.Attribute("Name")?.Value ?? "Unknown";
            var type = item.Attribute("Type")?.Value ?? "xsd:string";

            // For an unknown type, the description carries the raw type text. For example, Name
            // "Level" with Type "xsd:double" gives "level (unknown type xsd:double)".
            ISchema propertySchema = type switch
            {
                "xsd:int" or "xsd:integer" => ValueSchema.Int($"{name} value"),
                "xsd:boolean" => ValueSchema.Bool($"{name} value"),
                "xsd:dateTime" => ValueSchema.String($"{name} value", DateTimeOffset.Now.ToString("o")),
                "xsd:float" => ValueSchema.Float($"{name} value"),
                "xsd:string" => ValueSchema.String($"{name} value"),
                "tt:ReferenceToken" => ValueSchema.String($"{name} reference token"),
                _ => ValueSchema.String($"{FirstCharToLower(name)} (unknown type {type})")
            };

            // Items are matched at any depth and by local name only, so a name that appears twice,
            // such as under both Source and Data, keeps only the last one in document order.
            schema.Properties[name] = propertySchema;
        }

        return schema;
    }

    private static string FirstCharToLower(string input)
    {
        // Returns null and empty input unchanged; otherwise "MotionAlarm" becomes "motionAlarm".
        if (string.IsNullOrEmpty(input) || char.IsLower(input[0]))
            return input;

        return char.ToLowerInvariant(input[0]) + input.Substring(1);
    }
}
