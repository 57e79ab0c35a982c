using System;

namespace Alvezo.Metadata.Mapping;

/// <summary>
/// The attribute indicating that a property should be ignored when mapping.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public class IgnoreAttribute : Attribute
{
}
