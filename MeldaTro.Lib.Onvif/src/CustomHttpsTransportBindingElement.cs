/*
 * HTTPS transport element that holds an allowNoCertificate flag and turns it into a factory for
 * CustomHttpMessageHandler. That factory is added to the binding parameters whenever a channel
 * factory is built. Create and Clone both copy settings by reflection, so the flag and the copied
 * properties survive WCF's cloning.
 */
using System.Net.Http;
using System.Reflection;
using System.ServiceModel.Channels;

namespace MeldaTro.Lib.Onvif
{
    public class CustomHttpsTransportBindingElement : HttpsTransportBindingElement
    {
        /// <summary>
        /// Captures the constructor's flag; each call wraps the supplied HttpClientHandler in a new
        /// CustomHttpMessageHandler.
        /// </summary>
        private readonly Func<HttpClientHandler, HttpMessageHandler> _messageHandlerFactory;
        /// <summary>
        /// Kept separately so Clone can rebuild the factory with the same flag.
        /// </summary>
        private readonly bool _allowNoCertificate;

        public CustomHttpsTransportBindingElement(bool allowNoCertificate)
        {
            _messageHandlerFactory = client => new CustomHttpMessageHandler(client, allowNoCertificate);
            _allowNoCertificate = allowNoCertificate;
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            context.BindingParameters.Add(_messageHandlerFactory);
            return base.BuildChannelFactory<TChannel>(context);
        }

        public override BindingElement Clone()
        {
            return Create(this, _allowNoCertificate);            
        }

        public static CustomHttpsTransportBindingElement Create(HttpsTransportBindingElement from, bool allowNoCertificate)
        {
            CustomHttpsTransportBindingElement to = new(allowNoCertificate);
            // Reflecting over HttpsTransportBindingElement covers the HTTPS-only settings as well
            // as the inherited HTTP ones; null values leave the new element's defaults in place.
            foreach (PropertyInfo prop in typeof(HttpsTransportBindingElement).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (prop.CanRead && prop.CanWrite)
                {
                    object value = prop.GetValue(from);
                    if (value != null)
                    {
                        prop.SetValue(to, value);
                    }
                }
            }
            return to;
        }
    }
}
