namespace Alvezo.Apis.RemotePluginManagement
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial interface IHistoryController
    {
        /// <summary>
        /// Endpoint to get the token that is needed to delete the pending changes
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GetPendingsChangeDeleteTokenResult> GetPendingsChangeDeleteTokenAsync(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Endpoint to delete all of the pending changes
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ResetAllPendingChangesResult> ResetAllPendingChangesAsync(System.Guid token, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Endpoint to store the changes to the settings in the screenserver
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PushPendingChangesResult> PushPendingChangesAsync(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Endpoint to return if any changes are made on the settings and will then be stored in the screenserver
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<HasPendingChangesResult> HasPendingChangesAsync(System.Threading.CancellationToken cancellationToken = default);
    }
}
