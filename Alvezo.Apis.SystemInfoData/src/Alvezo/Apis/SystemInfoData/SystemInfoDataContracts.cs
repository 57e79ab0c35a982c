#nullable enable

namespace Alvezo.Apis.SystemInfoData
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public interface IVersionsController
    {
        /// <summary>
        /// Gets a system version
        /// </summary>
        /// <returns>System version</returns>
        System.Threading.Tasks.Task<GetVersionResult> GetVersionAsync(System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial class SystemVersion
    {
        /// <summary>
        /// Version of the REST API, Major.Minor.Build.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("APIversion")]
        public string APIversion { get; set; } = default!;

        /// <summary>
        /// Version of the gateway, Major.Minor.Build.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("gateway")]
        public string Gateway { get; set; } = default!;
    }
}
