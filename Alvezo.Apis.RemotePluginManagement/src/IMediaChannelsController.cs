namespace Alvezo.Apis.RemotePluginManagement
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial interface IMediaChannelsController
    {
        /// <summary>
        /// method to configure a media channel
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CreateMediaChannelResult> CreateMediaChannelAsync(MediaChannelInfoDto createMediaChannelRequest = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to get the media channels
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GetAllMediaChannelsResult> GetAllMediaChannelsAsync(System.Guid? pluginId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to configure media channels
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CreateMediaChannelBulkResult> CreateMediaChannelBulkAsync(System.Collections.Generic.List<MediaChannelInfoDto> createMediaChannelBulkRequest = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to update media channels
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UpdateMediaChannelBulkResult> UpdateMediaChannelBulkAsync(System.Collections.Generic.List<MediaChannelDto> updateMediaChannelBulkRequest = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to read a media channel
        /// </summary>
        /// <param name="globalnumber">
        /// Available requests: GET
        ///            The global number of the media channel
        ///        </param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GetMediaChannelResult> GetMediaChannelAsync(int globalnumber, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to update a media channel
        /// </summary>
        /// <param name="globalnumber">
        /// Available requests: PUT
        ///            The global number of the media channel
        ///        </param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UpdateMediaChannelResult> UpdateMediaChannelAsync(int globalnumber, MediaChannelInfoDto updateMediaChannelRequest = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to delete a media channel
        /// </summary>
        /// <param name="globalnumber">
        /// Available requests: DELETE
        ///            The global number of the media channel
        ///        </param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeleteMediaChannelResult> DeleteMediaChannelAsync(int globalnumber, System.Threading.CancellationToken cancellationToken = default);
    }
}
