/*
 * Defines fixed tags, each pairing a constant Guid with a tag name taken from an enum member.
 * Three tags draw their names from GlobalResourceTags, one from PredefinedResourceTags and four
 * from PredefinedServiceTypes.
 */
#pragma warning disable CS1591 // Suppress XML documentation warnings for public members (includes properties, constructors, and methods)

using System;
using System.Collections.Generic;

namespace Alvezo.GHub.Sdk.Utils;

/// <summary>
///  Predefined metadata tags, each with a fixed identifier.
/// </summary>
/// <remarks>Each tag pairs a predefined UID that always has the same value with its tag name.</remarks>
public static class PredefinedTags
{
    /// <summary>
    /// The Guids are parsed from their string constants once, when the class is first used. Calling
    /// ToString on an enum member gives the member's name, so both Key and Value stay the same on
    /// every run. Because the fields are readonly, no pair can be replaced at run time.
    /// </summary>
    public static readonly KeyValuePair<Guid, string> Service           = new(new Guid("8A161FD4-FF12-4A45-BC40-624688AC6580"), GlobalResourceTags.service.ToString());
    public static readonly KeyValuePair<Guid, string> VirtualResource   = new(new Guid("EE9000EC-CB7D-47D1-BFC6-DB2F8DB1176C"), GlobalResourceTags.virtualresource.ToString());
    public static readonly KeyValuePair<Guid, string> Device            = new(new Guid("1C2142D7-A011-4B41-BFE1-26CDEE7D78DE"), GlobalResourceTags.device.ToString());
    public static readonly KeyValuePair<Guid, string> MediaChannel      = new(new Guid("5131300C-C82B-43FC-A38F-C80B4BE80C6F"), PredefinedResourceTags.mediachannel.ToString());
    /// <summary>
    /// The tags from here down take their names from the service types enum rather than the
    /// resource tag enums above.
    /// </summary>
    public static readonly KeyValuePair<Guid, string> SelroLixWebAPI       = new(new Guid("43A2D281-3E3E-4D4B-A0BE-456F09A90A95"), PredefinedServiceTypes.SelroLixWebAPI.ToString());
    public static readonly KeyValuePair<Guid, string> GInsights         = new(new Guid("C628CC9D-3C69-4FED-B439-A4BC63AE6AA0"), PredefinedServiceTypes.GInsights.ToString());
    public static readonly KeyValuePair<Guid, string> PluginLoader      = new(new Guid("DB377683-2749-4AF4-9F3F-ED94B176584B"), PredefinedServiceTypes.PluginLoader.ToString());
    public static readonly KeyValuePair<Guid, string> SelroLix             = new(new Guid("B37BAA19-5199-4B05-AE23-69004D95B3F8"), PredefinedServiceTypes.SelroLix.ToString());
}
