/*
 * Pairs a command name with a single string parameter as a value type.
 */
namespace Alvezo.Modules.Feature.Https;

/// <summary>
/// Being a record struct, instances are equal when Name and Param both match.
/// </summary>
internal record struct Command(string Name, string Param);
