/*
 * Runs the public single-parameter method of a target whose parameter type matches a request, then
 * turns whatever that method returns or throws into a PluginCommandReturnValue. GetMethod finds
 * the method, InvokeGenericMethodAsync runs it, and GetSubParam pulls the filled branch out of a
 * message that exposes its active case as a read-only enum property. Lookups are cached per
 * instance in concurrent dictionaries, so one instance can be shared across threads, and losing a
 * TryAdd race only discards a duplicate result.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using PluginLoader;

namespace MeldaTro.SharedUtils;

public class ReflectionHelper
{
  /// <summary>
  /// Helper function to invoke a dynamically known method with param.
  /// Has special case logic for List and Task/void return types.
  /// </summary>
  /// <param name="obj">The object with method</param>
  /// <param name="method">The method to call</param>
  /// <param name="param">The param to call it with</param>
  /// <returns>The return value</returns>
  public static async Task<PluginCommandReturnValue> InvokeGenericMethodAsync(object obj, MethodInfo? method, object param)
  {
    if (method == null)
    {
      return new PluginCommandReturnValue
      {
        Status = PluginCommandReturnValue.Types.PluginCommandStatus.NotImplemented,
      };
    }

    try
    {
      // Non-Task return values are wrapped in a Task<object> so they can be awaited.
      object? taskValue;
      if (method.ReturnType.IsAssignableTo(typeof(Task)))
      {
        // void, Task<T>, or Task<PluginCommandReturnValue>
        taskValue = method.Invoke(obj, [param]);
      }
      else
      {
        // Task.FromResult<object?> yields a Task<object> at runtime, so the first check below
        // unwraps it.
        taskValue = Task.FromResult<object?>(method.Invoke(obj, [param]));
      }

      if (taskValue is Task<object> returnObj)
      {
        taskValue = await returnObj;
      }
      else if (taskValue is Task<PluginCommandReturnValue> returnCommandValue)
      {
        taskValue = await returnCommandValue;
      }
      else if (taskValue is Task returnTask)
      {
        // Any other task, including a Task<T> of some other result type, is awaited only for
        // completion and its result is dropped.
        await returnTask;
        return new PluginCommandReturnValue
        {
          Status = PluginCommandReturnValue.Types.PluginCommandStatus.Ok,
        };
      }

      // The value here is either the awaited result or the synchronous one, and the method may
      // return a finished status itself.
      if (taskValue is PluginCommandReturnValue returnValue)
      {
        return returnValue;
      }

      // Any other result, including null, goes back as JSON text; for example, an int 5 becomes
      // "5".
      return new PluginCommandReturnValue
      {
        Status = PluginCommandReturnValue.Types.PluginCommandStatus.OkMessage,
        InfoMessage = JsonSerializer.Serialize(taskValue),
      };
    }
    catch (SerializationException ex)
    {
      // An exception from an awaited task arrives unwrapped, so a SerializationException raised
      // inside an async method maps to BadParameters, while exception types not caught here
      // propagate to the caller.
      return new PluginCommandReturnValue
      {
        Status = PluginCommandReturnValue.Types.PluginCommandStatus.BadParameters,
        InfoMessage = ex.Message,
      };
    }
    catch (TargetInvocationException ex)
    {
      // A synchronous throw from Invoke arrives wrapped, so the inner exception's message is the
      // one reported.
      return new PluginCommandReturnValue
      {
        Status = PluginCommandReturnValue.Types.PluginCommandStatus.InternalError,
        InfoMessage = ex.InnerException?.Message ?? string.Empty,
      };
    }
  }

  private readonly ConcurrentDictionary<Type, Dictionary<Type, MethodInfo>> _methods = new();

  /// <summary>
  /// Matching is on the exact parameter type, so a base type or subtype of the argument finds
  /// nothing.
  /// </summary>
  public MethodInfo? GetMethod(Type objectType, Type parameterType)
  {
    if (_methods.TryGetValue(objectType, out var methods))
    {
      return methods.GetValueOrDefault(parameterType);
    }

    methods = GetMethods(objectType);
    _methods.TryAdd(objectType, methods);

    return methods.GetValueOrDefault(parameterType);
  }

  private static Dictionary<Type, MethodInfo> GetMethods(Type objectType)
  {
    Dictionary<Type, MethodInfo> returnDictionary = new();
    var methods = objectType.GetMethods();
    foreach (var method in methods)
    {
      var parameterInfo = method.GetParameters();
      if (parameterInfo.Length == 1)
      {
        // When several methods share a parameter type, the one later in GetMethods order
        // overwrites the earlier.
        returnDictionary[parameterInfo[0].ParameterType] = method;
      }
    }

    return returnDictionary;
  }

  private readonly ConcurrentDictionary<string, PropertyInfo?> _propertyCache = new();

  public PropertyInfo? GetPropertyInfo(Type type, string propertyName)
  {
    // Not-found results are cached as null as well, so a missing property is searched for only
    // once per type and name.
    var key = type.AssemblyQualifiedName + "." + propertyName;
    if (_propertyCache.TryGetValue(key, out var value))
    {
      return value;
    }

    value = type.GetProperties().FirstOrDefault(x => x.Name == propertyName.ToString());
    _propertyCache.TryAdd(key, value);
    return value;
  }

  public object? GetSubParam(object? param)
  {
    if (param == null)
    {
      return null;
    }

    // For example, if the case property holds an enum member named Foo, the property named Foo is
    // read and returned; if no case property exists, the empty name matches nothing and null
    // results.
    var oneOfCase = GetOneOfCase(param.GetType());
    var subMessageType = oneOfCase?.GetValue(param)?.ToString();
    return GetPropertyInfo(param.GetType(), subMessageType ?? "")?.GetValue(param);
  }

  private readonly ConcurrentDictionary<Type, PropertyInfo?> _oneOfCaseCache = new();

  private PropertyInfo? GetOneOfCase(Type type)
  {
    if (_oneOfCaseCache.TryGetValue(type, out var value))
    {
      return value;
    }

    // The first public enum-typed property without a setter is taken as the case indicator, and
    // null is cached when none exists.
    value = type.GetProperties().FirstOrDefault(x => x.PropertyType.IsEnum && !x.CanWrite);
    _oneOfCaseCache.TryAdd(type, value);
    return value;
  }
}
