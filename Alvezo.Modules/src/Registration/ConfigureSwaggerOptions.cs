/*
 * Fills Swashbuckle's generator options with one OpenAPI document per API version that the version
 * description provider reports. The title joins the product name and version text, read once in
 * the constructor. Each document also carries its version string, fixed contact and
 * terms-of-service details, and a note when that version is deprecated. Named and unnamed
 * configuration run the same code.
 */
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Linq;
using Alvezo.Modules.DefaultServices.Ports;

namespace Alvezo.Modules.Registration
{
    public class ConfigureSwaggerOptions : IConfigureOptions<SwaggerGenOptions>,
        IConfigureNamedOptions<SwaggerGenOptions>
    {
        private readonly string _productName;
        private readonly IApiVersionDescriptionProvider _provider;

        public ConfigureSwaggerOptions(
            IApplicationDescription description,
            IApiVersionDescriptionProvider provider)
        {
            _productName = description.ProductVersionInfo.Product.Name + " " + description.ProductVersionInfo.ProductVersionText;
            _provider = provider;
        }

        public void Configure(SwaggerGenOptions options)
        {
            // Documents are added in reverse of the provider's order, and SwaggerDoc keys each one
            // by its group name.
            foreach (var description in _provider.ApiVersionDescriptions.Reverse())
            {
                options.SwaggerDoc(description.GroupName, CreateVersionInfo(description));
            }
        }

        /// <summary>
        /// The option name is ignored, so every named SwaggerGenOptions instance receives the same
        /// set of documents.
        /// </summary>
        public void Configure(string name, SwaggerGenOptions options)
        {
            Configure(options);
        }

        private OpenApiInfo CreateVersionInfo(ApiVersionDescription description)
        {
            var info = new OpenApiInfo()
            {
                Title = _productName,
                Version = description.ApiVersion.ToString(),
                Contact = new OpenApiContact() { Name = "Example Vendor", Email = "sdk.support@vendor.example", 
                    Url = new Uri("https://sdk.vendor.example") },
                TermsOfService =  new Uri("https://www.vendor.example/terms/software-license-terms.pdf")
            };

            if (description.IsDeprecated)
            {
                // Description starts out null, and appending to null yields just the note with its
                // leading space.
                info.Description += " This API version has been deprecated.";
            }

            return info;
        }
    }
}
