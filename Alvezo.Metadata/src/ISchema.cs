/*
 * Declares a schema contract that exposes only a text description.
 */
namespace Alvezo.Metadata;

public interface ISchema
{
    string Description { get; }
}
