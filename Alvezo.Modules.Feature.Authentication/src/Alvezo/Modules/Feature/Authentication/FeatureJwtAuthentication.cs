/*
 * Plugs JWT bearer authentication into the module host. Initialization adds the authentication and
 * authorization middleware and registers the signing key provider and server discovery as
 * singletons. It makes "Bearer" the default scheme, whose options come from
 * ConfigureJwtBearerOptions, and binds the "OpenId" section. It also tells the Swagger generator
 * about the bearer header and the 401/403 responses. The entry point itself does no work.
 */
using Alvezo.Modules.Feature.Authentication.Config;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Alvezo.Modules.Feature.Authentication;

public class FeatureJwtAuthentication : IMainEntry
{
    public async Task MainAsync(CancellationToken token = default)
    {
        await Task.Delay(0);
    }

    public static void InitializeModule(IModuleInitialization init)
    {
        init.ConfigureServices((services) =>
        {
            // Authentication must run before authorization, so the user is known when policies are
            // checked.
            services.RequestPipeline.UseAuthentication();
            services.RequestPipeline.UseAuthorization();
        });
        init.RegisterServices((reg) =>
        {
            reg.Services.AddSingleton<ISigningKeyProvider, SigningKeyProvider>();
            reg.Services.AddSingleton<IServerDiscovery, ServerDiscovery>();
            reg.Services.AddAuthentication(options =>
            {
                options.DefaultScheme = "Bearer";
                options.DefaultSignInScheme = "Cookies";
                options.DefaultChallengeScheme = "Bearer";
                options.DefaultAuthenticateScheme = "Bearer";
            })
            .AddJwtBearer();
            reg.Services.ConfigureOptions<ConfigureJwtBearerOptions>();
            reg.Services.Configure<SiginingKeyProviderOptions>(reg.Configuration.GetSection(SiginingKeyProviderOptions.SectionName));


            reg.Services.Configure<SwaggerGenOptions>(swaggerOpt =>
            {
                // Declared as an API key in the Authorization header, so the Swagger UI sends the
                // typed text verbatim; hence the user types "Bearer " before the token.
                var securityScheme = new OpenApiSecurityScheme
                {
                    In = ParameterLocation.Header,
                    Description = "Please enter into field the word 'Bearer' following by space and JWT",
                    Name = "Authorization",
                    Type = SecuritySchemeType.ApiKey,
                    Reference = new OpenApiReference
                    {
                        Type = ReferenceType.SecurityScheme,
                        Id = "Bearer"
                    }
                };
                swaggerOpt.AddSecurityDefinition("Bearer", securityScheme);
                // Applies the scheme to all operations, with an empty scope list.
                swaggerOpt.AddSecurityRequirement(new OpenApiSecurityRequirement
        {
            {
                securityScheme,
                new List<string>()
            }
        });
            });

            reg.Services.AddSwaggerGen(c => c.OperationFilter<AuthResponsesOperationFilter>());

            // Endpoints using "AdminPolicy" need a user holding the "admin" role.
            reg.Services.AddAuthorizationBuilder()
    .AddPolicy("AdminPolicy", policy =>
        policy.RequireRole("admin"));



        });
    }
}
