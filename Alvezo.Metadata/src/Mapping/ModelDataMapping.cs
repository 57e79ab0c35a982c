/*
 * Maps a model class to and from a DataNode group using reflection. FromType collects the public,
 * writable instance properties that are not marked with IgnoreAttribute. For each one, it asks the
 * MappingBuilder for a mapping of the property's type and pairs that mapping with the property's
 * key. Reading creates a new instance and fills its properties from matching group entries.
 * Writing turns each non-null property into a group entry under the same key.
 */
using System.Reflection;

namespace Alvezo.Metadata.Mapping;

public class ModelDataMapping : IDataMapping
{
    public record PropertyReflection(string Key, PropertyInfo Member, IDataMapping DataMapping);

    private readonly Type   _modelType;
    private readonly List<PropertyReflection> _properties;

    public ModelDataMapping(Type modelType, List<PropertyReflection> properties)
    {
        _modelType  = modelType;
        _properties = properties;
        
        Key = Util.GetMetadataKeyOfType(_modelType);
    }

    public static ModelDataMapping FromType(MappingBuilder mapping, Type modelType)
    {
        List<PropertyReflection> properties = [];

        foreach (var property in modelType
                               .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                               .Where(p => p.CanWrite)
                               .Where(p => p.GetCustomAttribute<IgnoreAttribute>() == null))
        {
            // Each property's own type gets a mapping from the shared builder, so a property
            // holding another model is converted through whatever mapping the builder returns.
            var subTypeMapping = mapping.BuildTypeDataMapping(property.PropertyType);
            var keyRaw = GetKeyOfMember(property);
            properties.Add(new PropertyReflection(keyRaw, property, subTypeMapping));
        }

        return new ModelDataMapping(modelType, properties);
    }

    private static string GetKeyOfMember(MemberInfo memberInfo)
    {
        if (memberInfo.GetCustomAttribute<KeyAttribute>() is {} keyAttribute)
        {
            return keyAttribute.Key;
        }

        // Without a KeyAttribute, the key is the member name with its first letter lowercased, so
        // UserId becomes userId.
        var firstChar = char.ToLower(memberInfo.Name[0]);
        return $"{firstChar}{memberInfo.Name.Substring(1)}";
    }
    
    
    public string Key { get; }

    public object? FromDataNode(DataNode node)
    {
        if (node is not DataNode.Group group)
        {
            return null;
        }

        // Activator.CreateInstance needs a public parameterless constructor on the model type.
        var obj = Activator.CreateInstance(_modelType) ?? throw new Exception($"Failed to create instance of {_modelType}");

        foreach (var (key, member, map) in _properties)
        {
            // Keys missing from the group leave the property at the value the constructor set.
            // Group entries with no matching property are ignored.
            if (group.TryGetValue(key, out var subNode))
            {
                var v = map.FromDataNode(subNode);
                member.SetValue(obj, v);
            }
        }

        return obj;
    }

    public DataNode? ToDataNode(object? obj)
    {
        if (!_modelType.IsInstanceOfType(obj) || obj == null)
        {
            return null;
        }
        
        var builder = DataNode.CreateGroup();
        
        foreach (var (key, member, map) in _properties)
        {
            var v = member.GetValue(obj);
            // Null properties are left out of the group, and so are values the sub-mapping cannot
            // convert.
            if (v == null)
            {
                continue;
            }

            var node = map.ToDataNode(v);

            if (node == null)
            {
                continue;
            }
            
            builder.Set(key, node);
        }
        
        return builder.Build();
    }
}
