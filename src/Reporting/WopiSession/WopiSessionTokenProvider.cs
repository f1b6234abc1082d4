/*
 * Issues an HMAC-SHA256 JWT that names the signed-in user and one file, and expires after the
 * configured lifetime.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Volo.Abp.DependencyInjection;

namespace Melteria.Pacs.Web.Reporting.WopiSession;

/// <summary>
/// Signs a token for the signed-in user and the file with the configured key; it validates under
/// parameters built by <see cref="WopiSessionTokenValidation.Apply"/>.
/// </summary>
public class WopiSessionTokenProvider(IOptions<WopiSessionTokenOptions> options) : IWopiSessionTokenProvider, ITransientDependency
{
    public Task<string> GetAsync(HttpContext httpContext, string fileId)
    {
        var settings = options.Value;
        // The key is the UTF-8 bytes of SigningKey, and its KeyId is written into the token header
        // as kid.
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(settings.SigningKey)) { KeyId = settings.KeyId };
        var user = httpContext.User;
        var token = new JwtSecurityToken(
            settings.Issuer,
            settings.Audience,
            [
                new Claim(JwtRegisteredClaimNames.Sub, user.FindFirstValue(ClaimTypes.NameIdentifier)),
                new Claim(JwtRegisteredClaimNames.Name, user.FindFirstValue(ClaimTypes.Name)),
                new Claim("file_id", fileId)
            ],
            expires: DateTime.UtcNow.Add(settings.Lifetime),
            signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
        // The token is written in compact header.payload.signature form. Nothing is awaited, so
        // the returned task is already complete.
        return Task.FromResult(new JwtSecurityTokenHandler().WriteToken(token));
    }
}
