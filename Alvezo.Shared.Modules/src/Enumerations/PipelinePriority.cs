namespace Alvezo.Shared.Modules.Enumerations;

/// <summary>
/// Lower values run earlier. Wide gaps between the named values leave room for entries between
/// them; for example, Authentication (-500,200,000) comes after UnAuthorizedMiddlewares
/// (-500,300,000) and before Authorization (-500,100,000).
/// </summary>
public enum PipelinePriority
{
    /// <summary>
    /// Inserts the middlewares before "Early".
    /// </summary>
    First = int.MinValue,

    /// <summary>
    /// Inserts the middlewares before "Routing".
    /// </summary>
    Early = -1_000_000_000,

    /// <summary>
    /// Inserts the middlewares before "UnAuthorizedMiddlewares".
    /// </summary>
    Routing = -600_000_000,

    /// <summary>
    /// Inserts the middlewares before "Authentication".
    /// </summary>
    UnAuthorizedMiddlewares = -500_300_000,

    /// <summary>
    /// Inserts the middlewares before "Authorization".
    /// </summary>
    Authentication = -500_200_000,

    /// <summary>
    /// Inserts the middlewares before "AuthorizedMiddlewares".
    /// </summary>
    Authorization = -500_100_000,

    /// <summary>
    /// Inserts the middlewares before "Areas".
    /// </summary>
    AuthorizedMiddlewares = -400_000_000,

    /// <summary>
    /// Inserts the middlewares before "Default".
    /// </summary>
    Areas = -300_000_000,

    /// <summary>
    /// Slot for middlewares that follow static file serving.
    /// </summary>
    AfterServeStaticFile = -200_000_000,

    /// <summary>
    /// Slot for static UI content served ahead of the web API.
    /// </summary>
    BEFORE_WEB_API = -150_000_000,

    /// <summary>
    /// Middlewares are always placed somewhere between the "Default" value and "Endpoints".
    /// </summary>
    Default = 0,

    /// <summary>
    /// Middlewares are always placed somewhere between the "Endpoints" value and "Late". This position should not be used normally.
    /// </summary>
    Endpoints = 800_000_000,

    /// <summary>
    /// Area of the module API controllers; reached by requests the endpoints did not answer.
    /// </summary>
    ControllerApi = 850_000_000,

    /// <summary>
    /// Conventional MVC routing, for requests no endpoint answered.
    /// </summary>
    Mvc = 900_000_000,

    /// <summary>
    /// Inserts the middlewares before "Last".
    /// </summary>
    Late = 1_000_000_000,

    /// <summary>
    /// Inserts the middlewares after "Endpoints".
    /// </summary>
    Last = int.MaxValue,
}
