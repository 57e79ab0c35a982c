/*
 * Holds a from and to version pair for the range attributes.
 */
namespace Alvezo.Shared.Modules.Attributes;

public record struct ApiRange(string From, string To);
