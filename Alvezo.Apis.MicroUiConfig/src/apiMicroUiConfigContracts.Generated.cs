#nullable enable
#region Document api.micro-ui-config.yml
namespace Alvezo.Apis.MicroUiConfig
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public interface IMuiController
    {
        /// <summary>Get micro UI configuration for a client.</summary>
        System.Threading.Tasks.Task<GetConfigResult> GetConfigAsync(System.Threading.CancellationToken cancellationToken = default);
    }

    /// <summary>A place that serves micro UIs, and the plugins it exposes.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial class PluginProviderConfig
    {
        [System.Text.Json.Serialization.JsonPropertyName("url")]
        public string Url { get; set; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("exposedPlugins")]
        public System.Collections.Generic.List<ExposedPlugin> ExposedPlugins { get; set; } = new System.Collections.Generic.List<ExposedPlugin>();
    }

    /// <summary>One micro UI: its display name, the federated module and the component it exports.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial class ExposedPlugin
    {
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("mfModule")]
        public string? MfModule { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("component")]
        public string? Component { get; set; }
    }
}
#endregion
