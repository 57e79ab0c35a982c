/*
 * Describes a metadata module that carries a profile in either generated service-reference type,
 * plus its video id and stream settings, and hands out its logger and connection settings.
 */
using System;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk;

namespace MeldaTro.Lib.Onvif
{
    public interface IOnvifMetadataModule
    {
        ServiceReference1.Profile Profile { get; set; }
        ServiceReference1.MediaProfile Profile2 { get; set; }
        public Guid VideoId { get; set; }
        public IStreamSettings StreamSettings { get; set; }

        ILogger GetLogger();
        BaseConnectionSettings GetConnectionSettings();
    }
}
