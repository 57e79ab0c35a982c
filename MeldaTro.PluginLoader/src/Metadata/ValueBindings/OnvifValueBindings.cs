/*
 * Binds converted values to destinations in a conversion context. ValueBinding runs a raw string
 * through its converter and hands the result to an ITarget. OutputTarget writes it into the nested
 * data tree along a path of group names, RawVariableTarget stores it as a named context variable,
 * and VariableTarget sets a public property on an object already stored in the variables. The two
 * variable targets can also read values back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using Alvezo.Metadata;

namespace MeldaTro.PluginLoader.Metadata.ValueBindings;

public class OutputTarget : ITarget
{
    /// <summary>
    /// Path into the data tree: every segment but the last names a nested group, and the last names
    /// the entry to set or the list to use.
    /// </summary>
    private IReadOnlyList<string> _segments;

    public OutputTarget(IReadOnlyList<string> segments)
    {
        this._segments = segments;
    }

    public void Set(ref ConvertContext ctx, object value)
    {
        var depth = this._segments.Count;
        if (depth == 0)
            return;

        // Walks down the groups, e.g. segments ["Object", "Appearance", "Color"] go from ctx.Data
        // to Object, then Appearance, and set Color there; an empty path writes nothing.
        DataNode.IGroupBuilder group = ctx.Data;
        for (var i = 0; i < depth - 1; ++i)
        {
            group = group.GetGroup(this._segments[i]);
        }

        group.Set(this._segments[depth - 1], this.ConvertToNode(value));
    }

    /// <summary>
    /// Existing nodes pass through unchanged; a value of any type not listed becomes a String node
    /// from its ToString text, and null becomes an empty String node.
    /// </summary>
    private DataNode ConvertToNode(object value)
    {
        if (value is DataNode node)
            return node;
        return value switch
        {
            // Int nodes hold 32 bits; a long beyond that range is written as its text.
            int or long and >= int.MinValue and <= int.MaxValue => new DataNode.Int(Convert.ToInt32(value)),
            float or double => new DataNode.Float(Convert.ToSingle(value)),
            bool b => new DataNode.Bool(b),
            DateTime dt => new DataNode.DateTime(dt.ToUniversalTime()),
            DateTimeOffset dto => new DataNode.DateTimeOffset(dto),
            Guid guid => new DataNode.Uuid(guid),
            _ => new DataNode.String(value?.ToString() ?? string.Empty)
        };
    }

    private DataNode.IListBuilder GetList(DataNode.IGroupBuilder group)
    {
        var depth = this._segments.Count;
        if (depth == 0) return null;

        DataNode.IGroupBuilder target = group;
        for (var i = 0; i < depth - 1; ++i)
            target = target.GetGroup(this._segments[i]);

        return target.GetList(this._segments[depth - 1]);
    }

    public void AppendValue(DataNode.IGroupBuilder group, DataNode value)
    {
        var list = this.GetList(group);
        list?.Add(value);
    }

    /// <summary>
    /// If the incoming value is a group and uniqueKey finds a group already in the list, the two
    /// are merged instead of adding a second entry; otherwise the value is appended. An empty path
    /// yields no list, so the value is dropped.
    /// </summary>
    public void MergeAppendValue(DataNode.IGroupBuilder  group, DataNode value, Func<DataNode, bool> uniqueKey)
    {
        var list = this.GetList(group);
        if (list == null)
            return;
        if (value is DataNode.Group incomingGroup
            && list.Find(uniqueKey) is DataNode.IGroupBuilder existing)
        {
            existing.Merge(incomingGroup);
            return;
        }

        list.Add(value);
    }
}

public class RawVariableTarget : ITarget, IVariableTarget
{
    private string _name;

    public RawVariableTarget(string name)
    {
        _name = name;
    }

    public void Set(ref ConvertContext context, object value)
    {
        // Overwrites any value already stored under this name.
        context.Variables[_name] = value;
    }

    public object Get(ref ConvertContext ctx)
    {
        return ctx.Variables.TryGetValue(_name, out var val) ? val : null;
    }
}

public class ValueBinding : IValueBinding
{
    private ITarget _target;
    private IValueConverter _converter;

    public ValueBinding(ITarget target, IValueConverter converter)
    {
        _target = target;
        _converter = converter;
    }

    public void Apply(ref ConvertContext context, string rawValue)
    {
        var value = _converter.Convert(ref context, rawValue);
        _target.Set(ref context, value);
    }
}

public class VariableTarget(string name, string propertyName) : ITarget, IVariableTarget
{
    /// <summary>
    /// Looks up the property on the runtime type of the stored object, so one target works for any
    /// object that has a public instance property with this name.
    /// </summary>
    private bool TryGetMember(ref ConvertContext ctx, [MaybeNullWhen(false)] out object target, [MaybeNullWhen(false)] out PropertyInfo property)
    {
        target = null;
        property = null;
        
        if (!ctx.Variables.TryGetValue(name, out target))
            return false;

        var type = target.GetType();
        property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
        return property != null;
    }

    public void Set(ref ConvertContext ctx, object rawValue)
    {
        // A missing variable, a missing property or a read-only property makes Set do nothing.
        if (!TryGetMember(ref ctx, out var target, out var meta) || !meta.CanWrite)
            return;

        try
        {
            // Converts with the invariant culture, e.g. "1.5" into a float property gives 1.5; a
            // value that cannot be converted throws, and the exception is written to the console
            // rather than passed on.
            var converted = Convert.ChangeType(rawValue, meta.PropertyType, CultureInfo.InvariantCulture);
            meta.SetValue(target, converted);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    public object Get(ref ConvertContext ctx)
    {
        // Returns null when the variable or the property is missing, or when the property has no
        // getter.
        if (!TryGetMember(ref ctx, out var target, out var meta)
            || !meta.CanRead)
            return null;

        return meta.GetValue(target);
    }
    
}
