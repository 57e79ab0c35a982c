using Microsoft.IdentityModel.Tokens;
using System;
using System.Security.Claims;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;

namespace Alvezo.Modules.Feature.Authentication;

public class JwtToken
{
    /// <summary>
    /// This throws when validation fails rather than returning null; the lifetime is checked, and
    /// with no skew a token is rejected the moment it expires.
    /// </summary>
    public static ClaimsPrincipal? Validate(string token, SecurityKey key, out SecurityToken? validatedToken)
    {

        // 7 is the length of "Bearer ", matched in any case.
        if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                    token = token[7..]; // Remove "Bearer " prefix



        var tokenHandler = new JwtSecurityTokenHandler();

        return tokenHandler.ValidateToken(token, new TokenValidationParameters
        {
            ValidateIssuerSigningKey = true, // Ensure the token is signed with the correct key
            IssuerSigningKey = key, // Use the given key for validation
            ValidateIssuer = false,  // Disable issuer validation (adjust as needed)
            ValidateAudience = false, // Disable audience validation (adjust as needed)
            ClockSkew = TimeSpan.Zero // No clock skew for expiration
        }, out validatedToken);
    }

    /// <summary>
    /// Expiry is the current UTC time plus expireOffsetMinutes, so 30 gives half an hour; zero or a
    /// negative value gives a token that is already expired.
    /// </summary>
    public static string? Generate(SigningCredentials signingCredentials, string issuer, string audience, IEnumerable<Claim> claims, int expireOffsetMinutes)
    {
        var tokenHandler = new JwtSecurityTokenHandler();

        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(),
            SigningCredentials = signingCredentials,
            Issuer = issuer,
            Audience = audience,
            Expires = DateTime.UtcNow.AddMinutes(expireOffsetMinutes)
        };

        foreach (var claim in claims)
            tokenDescriptor.Subject.AddClaim(claim);

        // Generate the token
        return tokenHandler.CreateEncodedJwt(tokenDescriptor);
    }

}
