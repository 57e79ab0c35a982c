/*
 * Options bound from the "OpenId" configuration section: extra trusted signing keys and the OpenID
 * server address.
 */
using Microsoft.IdentityModel.Tokens;
using System;

namespace Alvezo.Modules.Feature.Authentication.Config;

public class SiginingKeyProviderOptions
{
    public const string SectionName = "OpenId";
    public JsonWebKey[] SigningKeys { get; set; } = Array.Empty<JsonWebKey>();
    public string Authority { get; set; } = string.Empty;
}
