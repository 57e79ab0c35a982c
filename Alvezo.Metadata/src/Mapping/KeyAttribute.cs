using System;

namespace Alvezo.Metadata.Mapping;

/// <summary>
/// The attribute indicating the string that should be used to map a property.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class KeyAttribute(string key) : Attribute
{
    /// <summary>
    /// The string that should be used to map a property.
    /// </summary>
    public string Key { get; } = key;
}
