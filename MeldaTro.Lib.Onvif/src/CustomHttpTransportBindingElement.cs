/*
 * HTTP transport element that places CustomHttpMessageHandler into WCF's HTTP pipeline and can be
 * built as a property copy of an existing HttpTransportBindingElement.
 */
using System.Net.Http;
using System.Reflection;
using System.ServiceModel.Channels;

namespace MeldaTro.Lib.Onvif
{
    public class CustomHttpTransportBindingElement : HttpTransportBindingElement
    {
        /// <summary>
        /// Passes true, so handlers built through this element accept any server certificate.
        /// </summary>
        private readonly Func<HttpClientHandler, HttpMessageHandler> messageHandlerFactory = (HttpClientHandler client) => new CustomHttpMessageHandler(client, true);

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            // The HTTP channel factory reads a Func<HttpClientHandler, HttpMessageHandler> from
            // the binding parameters and uses it to wrap its own handler.
            context.BindingParameters.Add(messageHandlerFactory);
            return base.BuildChannelFactory<TChannel>(context);
        }

        public override BindingElement Clone()
        {
            // WCF clones binding elements while building channels; going through Create keeps each
            // copy of this custom type.
            return Create(this);
        }
        public static CustomHttpTransportBindingElement Create(HttpTransportBindingElement from)
        {
            CustomHttpTransportBindingElement to = new();

            // Copies each public instance property that can be both read and written; null values
            // are skipped, so the new element keeps its defaults for them.
            foreach (PropertyInfo c in typeof(HttpTransportBindingElement).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (c.CanRead && c.CanWrite)
                {
                    object value = c.GetValue(from);
                    if (value != null)
                    {
                        c.SetValue(to, value);
                    }
                }
            }
            return to;
        }
    }
}
