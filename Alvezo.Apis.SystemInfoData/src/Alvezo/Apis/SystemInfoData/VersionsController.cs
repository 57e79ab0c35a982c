/*
 * Exposes GET system/versions as an ASP.NET Core action that forwards to an IVersionsController
 * implementation taken from dependency injection and returns its GetVersionResult unchanged, so
 * the host must register that implementation.
 */
using System = global::System;

using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.Apis.SystemInfoData
{
    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public class VersionsController : ControllerBase
    {
        private IVersionsController _implementation;

        public VersionsController(IVersionsController implementation)
        {
            _implementation = implementation;

        }


        /// <summary>
        /// Gets a system version
        /// </summary>
        /// <returns>System version</returns>
        [HttpGet]
        [Route("system/versions", Name = "getVersion")]
        public Task<GetVersionResult> GetVersion(CancellationToken cancellationToken = default)
        {
            // The request's cancellation token, bound by MVC, is passed on so the implementation
            // can stop when the client disconnects.
            return _implementation.GetVersionAsync(cancellationToken);
        }
    }
}
