/*
 * Immutable record pairing a name with a data string; nothing here parses or validates that data.
 */
namespace Alvezo.GHub.Sdk;

public record ResourceRegister(string Name, string DataAsJson);
