/*
 * Marker attribute with no members, usable once per constructor and not inherited.
 */
using System;

namespace MeldaTro.Api.Attributes;

[AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
public class ConstructorAttribute : Attribute
{
}
