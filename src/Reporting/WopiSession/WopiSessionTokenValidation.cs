/*
 * Adds the WOPI session key, issuer and audience to JWT validation parameters alongside any
 * already configured, so other tokens keep validating.
 */
using System.Linq;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Melteria.Pacs.Web.Reporting.WopiSession;

public static class WopiSessionTokenValidation
{
    public static void Apply(TokenValidationParameters parameters, WopiSessionTokenOptions options)
    {
        // The key is the UTF-8 bytes of SigningKey, tagged with KeyId so that tokens naming that
        // key id select it. A null SigningKey makes GetBytes throw.
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(options.SigningKey))
        {
            KeyId = options.KeyId
        };

        parameters.IssuerSigningKeys = (parameters.IssuerSigningKeys ?? Enumerable.Empty<SecurityKey>()).Concat(new[] { key }).ToList();
        parameters.ValidIssuers = (parameters.ValidIssuers ?? Enumerable.Empty<string>()).Concat(new[] { options.Issuer }).ToList();
        parameters.ValidAudiences = (parameters.ValidAudiences ?? Enumerable.Empty<string>()).Concat(new[] { options.Audience }).ToList();
    }
}
