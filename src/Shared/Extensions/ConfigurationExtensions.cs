/*
 * Extension helpers: one reads the authorization server address from configuration, and the other
 * fetches the current HTTP context while a menu is built.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.UI.Navigation;

namespace Melteria.Shared.Extensions;

public static class ConfigurationExtensions
{
    /// <summary>The authorization server's address (AuthServer:Authority); this program serves the host alone.</summary>
    public static string GetTanantAuthorizationUrl(this IConfiguration configuration, ICurrentTenant currentTenant)
    {
        return configuration["AuthServer:Authority"]!;
    }

    public static HttpContext GetHttpContext(this MenuConfigurationContext context)
    {
        // HttpContext is null outside a request. The ! only silences the compiler, so in that case
        // callers receive null.
        return context.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext!;
    }
}
