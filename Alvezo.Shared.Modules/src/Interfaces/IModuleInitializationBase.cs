namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Gives modules access to objects and default implementations while they initialize.
/// </summary>
public interface IModuleInitializationBase
{
    /// <summary>
    /// Returns an object for the constructor as parameter or global object.
    /// </summary>
    /// <typeparam name="T">registered type</typeparam>
    /// <returns>registered object</returns>
    T GetUserObject<T>();

    /// <summary>
    /// Returns an instance of an interface from the default implementation
    /// </summary>
    /// <typeparam name="T">registered interface type</typeparam>
    /// <returns>registered instance</returns>
    T GetRequiredDefaultInterface<T>();
}
