/*
 * Provides static plugin-command helpers. Reflection lookups go to one shared ReflectionHelper.
 * JSON serialization goes through one JsonConvertHelper built with this folder's type, SKColor,
 * enum and BsonDocument converters. CreateGenericCommand packs a parameter object into a
 * PluginCommandWrapper by finding the wrapper property whose declared type equals that object's
 * runtime type.
 */
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Google.Protobuf.Collections;
using PluginLoader;
using Models;
using MeldaTro.SharedUtils;

namespace MeldaTro.Sdk.Utils;

public static class PluginCommandHelper
{
    private static readonly ReflectionHelper _reflectionHelper = new();
    
    public static async Task<PluginCommandReturnValue> InvokeGenericMethodAsync(object obj, MethodInfo method, object param)
    {
        return await ReflectionHelper.InvokeGenericMethodAsync(obj, method, param);
    }

    public static MethodInfo? GetMethod(Type objectType, Type parameterType)
    {
        return _reflectionHelper.GetMethod(objectType, parameterType);
    }

    public static PropertyInfo? GetPropertyInfo(Type type, string propertyName)
    {
        return _reflectionHelper.GetPropertyInfo(type, propertyName);
    }

    public static object? GetSubParam(object param)
    {
        return _reflectionHelper.GetSubParam(param);
    }
    
    /// <summary>
    /// Static initializers run in textual order, so this list must stay above _jsonConvertHelper.
    /// Otherwise that helper would receive null.
    /// </summary>
    private static readonly List<JsonConverter> _converters =
    [
        new JsonStringTypeConverter(),
        new JsonStringSKColorConverter(),
        new JsonIntegerEnumConverter(),
        new JsonBsonConverter(),
    ];
    
    private static readonly JsonConvertHelper _jsonConvertHelper = new(_converters);

    public static string SerializeObject(object obj) => _jsonConvertHelper.SerializeObject(obj);

    public static object? DeserializeObject(Type type, string obj) => _jsonConvertHelper.DeserializeObject(type, obj);

    public static T? DeserializeObject<T>(string obj) => _jsonConvertHelper.DeserializeObject<T>(obj);

    public static PluginCommandWrapper CreateGenericCommand(object parameters, Guid pluginInstance)
    {
        var pluginCommandWrapper = new PluginCommandWrapper();
        pluginCommandWrapper.Instance = (Uuid)pluginInstance;

        var properties = typeof(PluginCommandWrapper).GetProperties();
        // Only an exact type match is used, and the first matching property wins. A derived type,
        // a null parameters object, or a type with no matching property leaves only Instance set.
        var propertyToSet = properties.FirstOrDefault(x => x.PropertyType == parameters?.GetType());
        propertyToSet?.SetValue(pluginCommandWrapper, parameters);

        return pluginCommandWrapper;
    }

    public static PluginCommandWrapper CreateGenericCommand(object parameters, Guid pluginInstance, Guid clientId)
    {
        // Builds the base wrapper first, then adds the client id on top of it.
        var wrapper = CreateGenericCommand(parameters, pluginInstance);
        wrapper.ClientId = (Uuid)clientId;
        return wrapper;
    }
}
