/*
 * Converts .NET values into objects a Scriban template can read, and builds property models that
 * describe the shape of those values. Each value's exact runtime type selects a converter. The
 * listed numeric types, bool, char and string pass through unchanged, DateTime becomes a formatted
 * string, and every other type falls back to reflecting over its public readable properties. A
 * null value becomes an empty ScriptObject. Both property conversion and model creation call back
 * into TemplateModelConverter for each property, so nested objects become nested script objects
 * and nested container models.
 */
using MeldaTro.Gateway.Api.Util;
using Scriban.Runtime;
using System.Reflection;

namespace MeldaTro.Gateway.SelroLix.ActionMapping
{
    public static class TemplateModelConverter
    {
        public const string UnknownType = "<unknown type>";
        public const string EnumConstantPrefix = "__";

        /// <summary>
        /// Lookup is by exact type, so a type without its own entry, such as typeof(int?), is
        /// handled by the property-reflecting fallback.
        /// </summary>
        private static readonly Dictionary<Type, IScriptObjectConverter> Converters = new()
        {
            { typeof(int),    IdentityConverter.Instance},
            { typeof(float),  IdentityConverter.Instance},
            { typeof(double), IdentityConverter.Instance},
            { typeof(decimal),IdentityConverter.Instance},
            { typeof(long),   IdentityConverter.Instance},
            { typeof(short),  IdentityConverter.Instance},
            { typeof(byte),   IdentityConverter.Instance},
            { typeof(bool),   IdentityConverter.Instance},
            { typeof(char),   IdentityConverter.Instance},
            { typeof(sbyte),  IdentityConverter.Instance},
            { typeof(ushort), IdentityConverter.Instance},
            { typeof(uint),   IdentityConverter.Instance},
            { typeof(ulong),  IdentityConverter.Instance},

            { typeof(string), IdentityConverter.Instance},

            { typeof(DateTime), FormattingConverter.DateTime},
        };

        private static readonly IScriptObjectConverter _fallbackConverter = PropertiesConverter.Instance;

        public static IScriptObjectConverter GetConverter(Type t)
        {
            return Converters.GetValueOrDefault(t, _fallbackConverter);
        }

        public static object? ConvertValue(object? o)
        {
            // A null property value becomes an empty object, so a template reading members of it
            // sees empty members instead of a null.
            return o == null
                ? new ScriptObject()
                : GetConverter(o.GetType()).Convert(o);
        }

        public static IPropertyModel? CreateModel(Type t)
        {
            return GetConverter(t).CreateModel(t);
        }
    }

    public class PropertiesConverter : IScriptObjectConverter
    {
        /// <summary>
        /// Holds one model per type for every caller that uses the shared Instance.
        /// </summary>
        private readonly Dictionary<Type, IPropertyModel> _modelsCache = [];

        public static readonly PropertiesConverter Instance = new PropertiesConverter();

        public object Convert(object o)
        {
            return ConvertToScriptObject(o);
        }

        public IPropertyModel? CreateModel(Type t)
        {
            if (_modelsCache.TryGetValue(t, out var model))
            {
                return model;
            }

            var containerModel = new ContainerPropertyModel(t.FullName ?? TemplateModelConverter.UnknownType);

            // The model is cached before its properties are filled. For a class Node with a Node
            // Next property, CreateModel(Node) caches the container first, so the nested
            // CreateModel(Node) for Next gets that same container back and does not recurse
            // forever.
            _modelsCache.Add(t, containerModel);

            foreach (var propertyInfo in EnumerateProperties(t))
            {
                var propertyModel = TemplateModelConverter.CreateModel(propertyInfo.PropertyType);
                // Properties whose type yields no model are left out of the container.
                if (propertyModel != null)
                {
                    containerModel.Properties.Add(propertyInfo.Name, propertyModel);
                }
            }

            return containerModel;
        }

        public static ScriptObject ConvertToScriptObject(object o)
        {
            var ret = new ScriptObject();

            // Every public readable property is included, except indexers. A property whose getter
            // throws makes the whole conversion throw.
            foreach (var propertyInfo in EnumerateProperties(o.GetType()))
            {
                var value = propertyInfo.GetValue(o);
                // Skipping a property that returns its own owner stops the simplest self-reference
                // from recursing forever.
                if (ReferenceEquals(value, o))
                {
                    continue;
                }

                // Values are converted recursively and stored read-only, so templates cannot
                // overwrite event data. Unlike model creation, only a property returning its own
                // owner is skipped; there is no wider cycle guard here.
                ret.SetValue(propertyInfo.Name, TemplateModelConverter.ConvertValue(value), readOnly: true);
            }

            return ret;
        }

        private static IEnumerable<PropertyInfo> EnumerateProperties(Type t)
        {
            // Type.GetProperties() with no binding flags also returns public static properties, so
            // those are included as well.
            return t.GetProperties().Where(e => e.CanRead && e.GetIndexParameters().Length == 0);
        }
    }

    public class IdentityConverter : IScriptObjectConverter
    {
        public static readonly IdentityConverter Instance = new();

        public object Convert(object o)
        {
            return o;
        }

        public IPropertyModel? CreateModel(Type t)
        {
            // Records the type and its full name; the value itself is passed through unchanged by
            // Convert.
            return new PrimitivePropertyModel(t.FullName ?? TemplateModelConverter.UnknownType, t);
        }
    }

    public class FormattingConverter : IScriptObjectConverter
    {
        /// <summary>
        /// Uses the invariant culture and puts milliseconds after a comma. %K appends "Z" for a UTC
        /// value, an offset such as +02:00 for a local value, and nothing for an unspecified kind,
        /// right after the literal GMT.
        /// </summary>
        public static readonly FormattingConverter DateTime = new FormattingConverter("yyyy/MM/dd HH:mm:ss,fff 'GMT'%K", System.Globalization.DateTimeFormatInfo.InvariantInfo);

        private string _format;
        private IFormatProvider _formatProvider;

        public FormattingConverter(string format, IFormatProvider formatProvider)
        {
            this._format = format;
            this._formatProvider = formatProvider;
        }

        public object Convert(object o)
        {
            // DateTime is IFormattable, so this path always succeeds for the registered DateTime
            // entry; other non-formattable inputs throw.
            if (o is IFormattable formattable)
            {
                return formattable.ToString(_format, _formatProvider);
            }

            throw new ArgumentException("object cannot be formatted ", nameof(o));
        }

        public IPropertyModel? CreateModel(Type t)
        {
            // Reports string whatever t is, because Convert always produces a formatted string.
            return new PrimitivePropertyModel(typeof(string).FullName!, typeof(string));
        }
    }
}
