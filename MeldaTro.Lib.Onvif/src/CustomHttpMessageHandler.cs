/*
 * Wraps an HttpClientHandler so every outgoing request goes out without an Expect: 100-continue
 * header, and, when asked, makes the inner handler accept any server certificate.
 */
using System.Net.Http;

namespace MeldaTro.Lib.Onvif
{
    public class CustomHttpMessageHandler : DelegatingHandler
    {
        public CustomHttpMessageHandler(HttpClientHandler handler, bool allowNoCertificate) : base(handler)
        {
            if (allowNoCertificate)
            {
                handler.ServerCertificateCustomValidationCallback = (a, b, c, d) => true;
            }
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // With this cleared, the request body is sent at once instead of after a 100 Continue
            // reply.
            request.Headers.ExpectContinue = false;
            return base.SendAsync(request, cancellationToken);
        }
    }
}
