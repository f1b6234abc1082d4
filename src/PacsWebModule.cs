/*
 * Sets up the web app as an ABP module. ConfigureServices registers Razor Pages, cookie login,
 * sessions, the SQLite PacsDbContext and the menu, toolbar, layout hook and bundle options.
 * OnApplicationInitialization creates the database and builds the request pipeline. The pipeline
 * serves static files and then routes to Razor Pages and to one authorised endpoint that passes
 * GET requests under /api/Pacs/dicomengine on to the PACS engine.
 */
using System.IO;
using System.Net.Http;
using AbpExt.BranchAuthority.Abstractions;
using Melteria.Pacs.EntityFrameworkCore;
using Melteria.Pacs.Web.Menus;
using Melteria.Pacs.Web.Reporting.WopiSession;
using Melteria.Pacs.Web.Pages.Shared.Components.DefaultDarkTheme;
using Melteria.Pacs.Web.Pages.Shared.Components.DownloadStatus;
using Melteria.Pacs.Web.Toolbars;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;
using Volo.Abp;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.AspNetCore.Mvc.UI.Bundling;
using Volo.Abp.AspNetCore.Mvc.UI.LayoutHooks;
using Volo.Abp.AspNetCore.Mvc.UI.Theme.Shared.Toolbars;
using Volo.Abp.Modularity;
using Volo.Abp.Settings;
using Volo.Abp.UI.Navigation;

namespace Melteria.Pacs.Web;

/// <summary>
/// ABP initialises the listed modules before this one.
/// </summary>
[DependsOn(typeof(AbpAspNetCoreStandInModule), typeof(BranchAuthorityModule))]
public class PacsWebModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var services = context.Services;
        var configuration = context.Services.GetConfiguration();

        services.AddRazorPages().AddViewLocalization();
        services.AddLocalization();
        services.AddHttpClient();
        services.AddDistributedMemoryCache();
        // Sessions keep their data in the distributed memory cache added above, so it is lost on
        // restart.
        services.AddSession();
        // Requests that need authorisation but carry no login cookie are redirected to
        // /Account/Login.
        services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
            .AddCookie(options => options.LoginPath = "/Account/Login");
        services.AddAuthorization();
        services.AddDbContext<PacsDbContext>(options => options.UseSqlite(configuration.GetConnectionString("Default")));
        Configure<WopiSessionTokenOptions>(configuration.GetSection("WopiSessionToken"));

        Configure<AbpNavigationOptions>(options => options.MenuContributors.Add(new PacsMenuContributor()));
        Configure<AbpToolbarOptions>(options => options.Contributors.Add(new PacsToolbarContributor()));
        // The dark theme component renders at the start of every page body and the download status
        // at its end.
        Configure<AbpLayoutHookOptions>(options => options
            .Add(LayoutHooks.Body.First, typeof(DefaultDarkThemeViewComponent))
            .Add(LayoutHooks.Body.Last, typeof(DownloadStatusViewComponent)));
        Configure<AbpBundlingOptions>(options =>
        {
            options.ScriptBundles["ScriptGlobalBundle"] = ["/js/pacs.js"];
            options.StyleBundles["StyleGlobalBundle"] = ["/css/pacs.css"];
        });
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        // PacsDbContext is scoped, so at startup it is taken from a scope of its own.
        // EnsureCreated builds the schema only when the database does not exist and leaves an
        // existing one unchanged.
        using (var scope = context.ServiceProvider.CreateScope())
        {
            scope.ServiceProvider.GetRequiredService<PacsDbContext>().Database.EnsureCreated();
        }

        var app = context.GetApplicationBuilder();
        var env = context.ServiceProvider.GetRequiredService<IWebHostEnvironment>();
        app.UseStaticFiles();
        // The pages' own scripts and styles stand beside their views; only .js and .css are served from there.
        var pageAssets = new FileExtensionContentTypeProvider();
        // With the defaults cleared, a request for a view's .cshtml under /Pages finds no content
        // type and passes on to routing instead of being served.
        pageAssets.Mappings.Clear();
        pageAssets.Mappings[".js"] = "text/javascript";
        pageAssets.Mappings[".css"] = "text/css";
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(Path.Combine(env.ContentRootPath, "Pages")),
            RequestPath = "/Pages",
            ContentTypeProvider = pageAssets
        });
        app.UseRouting();
        app.UseSession();
        app.UseAuthentication();
        // UseAuthorization sits between UseRouting and UseEndpoints so that RequireAuthorization
        // on the endpoint below takes effect.
        app.UseAuthorization();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapRazorPages();
            // The catch-all {**path} keeps slashes, so /api/Pacs/dicomengine/studies/1/series
            // forwards studies/1/series.
            endpoints.MapGet("/api/Pacs/dicomengine/{**path}", ForwardToDicomEngineAsync).RequireAuthorization();
        });
    }

    /// <summary>Passes a GET on to the PACS engine at Pacs.PacsEngineUrl and streams its answer back.</summary>
    private static async Task ForwardToDicomEngineAsync(HttpContext context, string? path, IHttpClientFactory httpClientFactory, ISettingProvider settingProvider)
    {
        var engineUrl = await settingProvider.GetOrNullAsync("Pacs.PacsEngineUrl").ConfigureAwait(false);
        using var client = httpClientFactory.CreateClient();
        // An engine url without a trailing slash gets one before the path, and the original query
        // string is appended after it. ResponseHeadersRead lets copying start before the whole
        // answer has arrived.
        using var answer = await client.GetAsync(engineUrl.EnsureEndsWith('/') + path + context.Request.QueryString,
            HttpCompletionOption.ResponseHeadersRead, context.RequestAborted).ConfigureAwait(false);
        // The engine's status code is passed on unchanged, error codes included.
        context.Response.StatusCode = (int)answer.StatusCode;
        context.Response.ContentType = answer.Content.Headers.ContentType?.ToString();
        // Aborting the client request cancels the copy.
        await answer.Content.CopyToAsync(context.Response.Body, context.RequestAborted).ConfigureAwait(false);
    }
}
