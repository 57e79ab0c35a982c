/*
 * HTTPS counterpart of the HTTP binding: a BasicHttpsBinding that sends SOAP 1.2 with the given
 * addressing version and replaces its HTTPS transport with CustomHttpsTransportBindingElement. It
 * also passes along whether the handler should accept any server certificate.
 * CreateBindingElements sets the encoder version first and then swaps the transport.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace MeldaTro.Lib.Onvif
{
    class CustomHttpsBinding(AddressingVersion addressing, bool allowNoCertificate) : BasicHttpsBinding
    {
        private readonly AddressingVersion _addressing = addressing;

        /// <summary>
        /// Forwarded to the custom transport element, which uses it to decide whether its message
        /// handler accepts any server certificate.
        /// </summary>
        private readonly bool _allowNoCertificate = allowNoCertificate;

        /// <summary>
        /// Replaces the HTTPS transport binding element with a custom one.
        /// </summary>
        private void UpdateTransportBindingElement(BindingElementCollection elements)
        {
            HttpsTransportBindingElement transport = elements.Find<HttpsTransportBindingElement>();
            if (transport != null)
            {
                // Removing and then appending keeps the transport last in the stack; without an
                // HTTPS transport nothing is replaced.
                elements.Remove(transport);
                CustomHttpsTransportBindingElement htbe = CustomHttpsTransportBindingElement.Create(transport, _allowNoCertificate);
                htbe.AllowCookies = true;
                htbe.MaxBufferSize = int.MaxValue;
                // Matches MaxBufferSize, as buffered transfers require.
                htbe.MaxReceivedMessageSize = 2147483647L;
                htbe.AuthenticationScheme = System.Net.AuthenticationSchemes.Digest;
                elements.Add(htbe);
            }
        }
        
        /// <summary>
        /// Creates and configures binding elements for the binding.
        /// </summary>
        public override BindingElementCollection CreateBindingElements()
        {
            // The following statement assumes a text encoder is present; otherwise Find returns
            // null and the assignment throws.
            BindingElementCollection elements = base.CreateBindingElements();
            ((MessageEncodingBindingElement)elements.Find<TextMessageEncodingBindingElement>()).MessageVersion = MessageVersion.CreateVersion(EnvelopeVersion.Soap12, _addressing);
            UpdateTransportBindingElement(elements);
            return elements;
        }
    }
}
