/*
 * Holds the settings bound under the "Api" key; HideSwagger defaults to false.
 */
namespace Alvezo.Modules.Registration.DefaultConfigurations;

public class ApiConfig 
{
    public const string RootKey = "Api";
    
    public bool HideSwagger { get; set; } = false;
}
