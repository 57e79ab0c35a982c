#nullable enable

namespace Alvezo.Apis.MetadataInfo
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public interface IExtensionsController
    {
        /// <summary>
        /// Gets the schemas of all known metadata extensions.
        /// </summary>
        System.Threading.Tasks.Task<GetExtensionSchemasResult> GetExtensionSchemasAsync(System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public class ExtensionsController : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        private IExtensionsController _implementation;

        public ExtensionsController(IExtensionsController implementation)
        {
            _implementation = implementation;
        }

        /// <summary>
        /// Gets the schemas of all known metadata extensions.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpGet, Microsoft.AspNetCore.Mvc.Route("extensions", Name = "getExtensionSchemas")]
        public System.Threading.Tasks.Task<GetExtensionSchemasResult> GetExtensionSchemas(System.Threading.CancellationToken cancellationToken = default)
        {
            return _implementation.GetExtensionSchemasAsync(cancellationToken);
        }
    }

    /// <summary>
    /// One metadata extension: its name, whether it is an event, and its top level properties.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial class ExtensionInfo
    {
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("event")]
        public bool Event { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("description")]
        public string Description { get; set; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("schema")]
        public System.Collections.Generic.List<GroupProperty> Schema { get; set; } = new System.Collections.Generic.List<GroupProperty>();
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial class GroupProperty
    {
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public ExtensionSchema Type { get; set; } = default!;
    }

    /// <summary>
    /// A schema node; exactly one of Group, List and Value is set.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial class ExtensionSchema
    {
        [System.Text.Json.Serialization.JsonPropertyName("description")]
        public string? Description { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("group")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public System.Collections.Generic.List<GroupProperty>? Group { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("list")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public ExtensionListSchema? List { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("value")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public ExtensionValueSchema? Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial class ExtensionListSchema
    {
        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public ExtensionSchema Items { get; set; } = default!;
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial class ExtensionValueSchema
    {
        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public ValueType Type { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("example")]
        public string? Example { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public enum ValueType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"String")]
        String = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"Double")]
        Double = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"Int64")]
        Int64 = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"Boolean")]
        Boolean = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"DateTime")]
        DateTime = 4,
    }
}
