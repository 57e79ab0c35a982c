/*
 * Splits object creation into two steps: allocate the object with zeroed fields and no constructor
 * run, then later invoke a chosen public constructor on that same instance with arguments from the
 * service provider. Between the steps, callers can set members on the bare object, and the
 * constructor then sees them. The constructor is chosen by ConstructorAttribute, else the only
 * public constructor, else a parameterless one.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using MeldaTro.Api.Attributes;
using MeldaTro.PluginLoader.Exceptions;

namespace MeldaTro.PluginLoader.Util;

/// <summary>
/// Deferred initialization is giving the intializing code control when plugin host internal object are constructed
/// the object ctor is being searched for and the object can be created separately
/// to populate internal objects without constructor hickups
/// the creation is reverted to the plugin host
/// </summary>
internal class DeferredInitializationContext(IServiceProvider services, Type type)
{
    private readonly IServiceProvider _services = services;
    private readonly Type _type = type;
    private ConstructorInfo? _constructor;
    private object? _instance;
    /// <summary>
    /// Set only after the constructor has run; from then on GetUninitializedObject throws and
    /// Initialize returns the same instance.
    /// </summary>
    private bool isInitialized = false;

    public DeferredInitializationContext(IServiceProvider services, Type type, ConstructorInfo constructor) : this(
        services, type)
    {
        _constructor = constructor;
    }

    public object GetUninitializedObject()
    {
        if (isInitialized)
            throw new InvalidOperationException("Object is already initialized");
        // Repeated calls return the same object; PluginActivator relies on this by calling it
        // twice.
        if (_instance != null)
            return _instance;
        CreateUninitializedObject();
        return _instance;
    }

    public object Initialize()
    {
        // Initialize also works without a prior GetUninitializedObject, allocating first.
        if (_instance == null)
            CreateUninitializedObject();
        if (isInitialized)
            return _instance;

        if (_constructor == null)
            DiscoverConstructor();

        var arguments = GetArguments(_services, _constructor);
        // Invoking a ConstructorInfo with a target runs the constructor on the existing object
        // instead of allocating a new one, so members set earlier survive unless the constructor
        // overwrites them.
        _ = _constructor.Invoke(_instance, arguments);
        isInitialized = true;
        return _instance;
    }

[MemberNotNull(nameof(_constructor))]
    private void DiscoverConstructor()
    {
        // DeclaredOnly means constructors inherited from base classes are never candidates.
        var constructors = _type.GetConstructors(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

        _constructor = constructors.FirstOrDefault(e => e.GetCustomAttribute<ConstructorAttribute>() is not null);

        if (_constructor is null)
        {
            // Without the attribute, two or more public constructors throw, exactly one is used,
            // and none leads to the parameterless lookup below.
            if (constructors.Length > 1)
            {
                throw new ActivatorException($"Type {_type.FullName} has multiple public constructors. Mark one with {nameof(ConstructorAttribute)} to be used for activation.");
            }

            _constructor = constructors.Length == 1 ? constructors[0] : _type.GetConstructor(Type.EmptyTypes);

            // A null result, or a non-public one, clears the field and throws.
            if (_constructor is not { IsPublic: true })
            {
                _constructor = null;
                throw new ActivatorException($"Type {_type.FullName} has no public constructor");
            }
        }
    }

[MemberNotNull(nameof(_instance))]
    private void CreateUninitializedObject()
    {
        // No constructor runs here, so C# field initializers, which are compiled into the
        // constructor, only take effect in Initialize.
        _instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(_type);
        if (_instance == null)
        {
            throw new ActivatorException($"Cannot create instance of type {_type.FullName}");
        }
    }

    private static object[] GetArguments(IServiceProvider services, ConstructorInfo ctor)
    {
        var parameters = ctor.GetParameters();
        var args = new object[parameters.Length];
        for (var i = 0; i < parameters.Length; i++)
        {
            var type = parameters[i].ParameterType;
            // Every parameter must resolve from the provider; default values are not used, and a
            // missing service throws with the type's name.
            args[i] = services.GetService(type) ?? throw new ActivatorException($"Cannot resolve service {type.FullName}");
        }

        return args;
    }
}
