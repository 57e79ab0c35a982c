/*
 * Holds the settings for configuring a service, filled from command-line switches by the
 * CommandLine parser, where each Option attribute maps a long switch name to a property; every
 * switch here is optional.
 */
using CommandLine;

namespace Alvezo.GHub.Sdk.Models
{
    public class ServiceConfigParameters
    {
        [Option("refresh-service-id",
            Required = false,
            Default = false,
            HelpText = "Refresh service id if it alredy exists. Usage --refresh-service-id")]
        public bool RefreshServiceID { get; set; }

        /// <summary>
        /// Carries no Option attribute, so the parser binds no switch to it and it stays false
        /// after parsing unless it is set afterwards.
        /// </summary>
        public bool RefreshServiceToken { get; set; }

        [Option("service-path",
            Required = false,
            Default = "",
            HelpText = "Path to the service folder. Usage --service-path 'C:\\Program Files\\Alvezo\\<ServiceName>'")]
        public string ServicePath { get; set; } = string.Empty;

        /// <summary>
        /// When the parser runs and the switch is absent, its Default gives "SRVC"; the empty
        /// initializer applies only when the object is built directly.
        /// </summary>
        [Option("service-4cc",
            Required = false,
            Default = "SRVC",
            HelpText = "Service 4 char alias. Usage --service-4cc GCOR")]
        public string Service4cc { get; set; } = string.Empty;

        [Option("ghub-url",
            Required = false,
            Default = "",
            HelpText = "Url of Geutebrück Hub. Usage --ghub-url https://127.0.0.1:15003/")]
        public string GHubUrl { get; set; } = string.Empty;

        [Option("user",
            Required = false,
            Default = "",
            HelpText = "User name. Usage --user admin@mail.example")]
        public string User { get; set; } = string.Empty;

        [Option("password",
            Required = false,
            Default = "",
            HelpText = "User password. Usage --password masterkey")]
        public string Password { get; set; } = string.Empty;
    }
}
