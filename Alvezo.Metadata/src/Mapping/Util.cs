/*
 * Finds the metadata key for a type. It uses ExtensionKeyAttribute's Key when the attribute is
 * present, and otherwise the type name with its first letter lowercased.
 */
using System.Reflection;

namespace Alvezo.Metadata.Mapping;

public class Util
{
    /// <summary>
    /// For example, OrderItem becomes orderItem, and a generic name such as List`1 becomes list`1.
    /// </summary>
    static string TypeNameToKey(string typeName)
    {
        char firstChar = char.ToLower(typeName[0]);
        return $"{firstChar}{typeName.Substring(1)}";
    }
    
    public static string GetMetadataKeyOfType(Type t)
    {
        if (t.GetCustomAttribute<ExtensionKeyAttribute>() is {} attr)
        {
            return attr.Key;
        }

        return TypeNameToKey(t.Name);
    }
}
