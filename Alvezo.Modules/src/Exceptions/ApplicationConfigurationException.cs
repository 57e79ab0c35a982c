/*
 * Carries no data: it declares only a parameterless constructor and no base class.
 */
namespace Alvezo.Modules.Exceptions;


public class ApplicationConfigurationException
{
    public ApplicationConfigurationException() { }
}
