using System;
using System.Linq;
using Alvezo.Metadata;

namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

/// <summary>
/// Converts the space-separated class names from the last segment of the
/// Xml attributes 'Type' and 'LikelihoodClassType' to a data list containing the class names as groups.
/// </summary>
public class ClassTypeConverter : IValueConverter
{
    public static readonly ClassTypeConverter Instance = new ClassTypeConverter();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        // Only the part after the last dot is kept, e.g. "a.b.Human Vehicle" gives Human and
        // Vehicle; two spaces in a row give an empty type.
        var typeList = rawValue.Split(' ').Select(part => part[(part.LastIndexOf('.') + 1)..]);
        // Called only for its effect on the context; the value it returns is ignored.
        EventStateConverter.Instance.Convert(ref ctx, rawValue);
        var listBuilder = DataNode.CreateList();
        foreach (var type in typeList)
        {
            var group = DataNode.CreateGroup()
                .Set("type", type)
                .Build();

            listBuilder.Add(group);
        }
        return listBuilder.Build();
    }
}
