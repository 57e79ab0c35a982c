using System;

namespace Alvezo.Metadata.Mapping;

/// <summary>
/// The attribute indicating the string that should be used to map a class.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class ExtensionKeyAttribute(string key) : Attribute
{
    /// <summary>
    /// The string that should be used to map a class.
    /// </summary>
    public string Key { get; } = key;
}
