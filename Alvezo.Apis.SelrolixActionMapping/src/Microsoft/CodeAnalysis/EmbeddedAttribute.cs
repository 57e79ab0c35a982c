/*
 * Defines an empty attribute type, visible only inside this assembly.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// With no AttributeUsage, it can mark any target, once each.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
