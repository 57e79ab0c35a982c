/*
 * Splits a space-separated list of class names and keeps the text after each one's last '.'. The
 * result is a List of Groups, each holding a "type". "a.Human Vehicle" gives [{type: Human},
 * {type: Vehicle}], and two spaces in a row give an entry with an empty type.
 */
using System.Linq;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Metadata;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class ClassTypeConverter : IValueConverter
{
    public static readonly ClassTypeConverter Instance = new();
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        var classTypes = rawValue.Split(' ').Select(part => part[(part.LastIndexOf('.') + 1)..]);
        // Passes the whole raw value to EventStateConverter only for its effect on the context;
        // its return value is discarded.
        EventStateConverter.Instance.Convert(ref ctx, rawValue);
        var outputBuilder = DataNode.CreateList();
        foreach (var type in classTypes)
        {
            var classType = DataNode.CreateGroup()
                .Set("type", type)
                .Build();
            outputBuilder.Add(classType);
        }

        return outputBuilder.Build();
    }
}
