/*
 * Builds a BasicHttpBinding variant that sends SOAP 1.2 messages with a caller-chosen
 * WS-Addressing version and swaps the plain HTTP transport for CustomHttpTransportBindingElement.
 * CreateBindingElements takes the base element stack, rewrites the text encoder's message version,
 * then passes the collection to UpdateTransportBindingElement, which replaces the transport in
 * place.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace MeldaTro.Lib.Onvif
{
    class CustomHttpBinding(AddressingVersion addressing) : BasicHttpBinding
    {
        /// <summary>
        /// Combined with SOAP 1.2 each time the element stack is built.
        /// </summary>
        private readonly AddressingVersion _addressing = addressing;

        /// <summary>
        /// Replaces the HTTP transport binding element with a custom one.
        /// </summary>
        private static void UpdateTransportBindingElement(BindingElementCollection elements)
        {
            HttpTransportBindingElement transport = elements.Find<HttpTransportBindingElement>();
            if (transport != null)
            {
                // Removing and then appending keeps the transport as the last element, where WCF
                // requires it; when no HTTP transport is found the collection is left unchanged.
                elements.Remove(transport);
                CustomHttpTransportBindingElement htbe = CustomHttpTransportBindingElement.Create(transport);
                htbe.AllowCookies = true;
                htbe.MaxBufferSize = int.MaxValue;
                // Equal to MaxBufferSize; buffered transfers need the two limits to match.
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
            // The following statement assumes the base stack holds a text encoder; otherwise Find
            // returns null and the assignment throws NullReferenceException.
            BindingElementCollection elements = base.CreateBindingElements();
            ((MessageEncodingBindingElement)elements.Find<TextMessageEncodingBindingElement>()).MessageVersion = MessageVersion.CreateVersion(EnvelopeVersion.Soap12, _addressing);
            UpdateTransportBindingElement(elements);
            return elements;
        }
    }
}
