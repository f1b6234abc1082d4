// Stand-in for ABP's ASP.NET Core MVC UI modules (not served here): registers what the web
// project's pages, menus and views call, and the start-up glue that joins an AbpModule to ASP.NET Core.
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.AspNetCore.Mvc.UI.Theme.Shared.Toolbars;
using Volo.Abp.Authorization;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Content;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Settings;
using Volo.Abp.UI.Navigation;
using Volo.Abp.Users;

namespace Volo.Abp.AspNetCore.Mvc;

public class AbpAspNetCoreStandInModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var services = context.Services;
        services.AddObjectAccessor<IApplicationBuilder>();
        services.AddHttpContextAccessor();
        services.TryAddTransient<ISettingProvider, ConfigurationSettingProvider>();
        services.TryAddTransient<ICurrentUser, CurrentUser>();
        services.TryAddTransient<ICurrentTenant, CurrentTenant>();
        services.TryAddTransient<IMenuManager, MenuManager>();
        services.TryAddTransient<IToolbarManager, ToolbarManager>();
        services.Replace(ServiceDescriptor.Singleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>());
        services.Replace(ServiceDescriptor.Transient<IAuthorizationService, AbpAuthorizationService>());
        services.AddSingleton<IAuthorizationHandler, PermissionRequirementHandler>();
        services.Configure<MvcOptions>(options => options.ModelBinderProviders.Insert(0, new RemoteStreamContentModelBinderProvider()));
        services.Configure<MvcOptions>(options => options.Filters.Add<AbpExceptionPageFilter>());
    }
}

public static class AbpApplicationBuilderExtensions
{
    public static async Task AddApplicationAsync<TStartupModule>(this WebApplicationBuilder builder)
        where TStartupModule : IAbpModule
    {
        builder.Services.AddSingleton<Microsoft.Extensions.Configuration.IConfiguration>(builder.Configuration);
        await AbpApplicationFactory.CreateAsync<TStartupModule>(builder.Services).ConfigureAwait(false);
    }

    public static async Task InitializeApplicationAsync(this WebApplication app)
    {
        app.Services.GetRequiredService<ObjectAccessor<IApplicationBuilder>>().Value = app;
        await app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>()
            .InitializeAsync(app.Services).ConfigureAwait(false);
    }

    public static IApplicationBuilder GetApplicationBuilder(this ApplicationInitializationContext context)
    {
        return context.ServiceProvider.GetRequiredService<ObjectAccessor<IApplicationBuilder>>().Value!;
    }
}

/// <summary>
/// Turns the exceptions a page handler throws into answers: not found (404) for a missing entity,
/// the message for a user-friendly or business error (403), as ABP's exception handling does.
/// </summary>
public class AbpExceptionPageFilter : IAsyncPageFilter
{
    public Task OnPageHandlerSelectionAsync(PageHandlerSelectedContext context) => Task.CompletedTask;

    public async Task OnPageHandlerExecutionAsync(PageHandlerExecutingContext context, PageHandlerExecutionDelegate next)
    {
        var executed = await next().ConfigureAwait(false);
        // ABP also maps validation errors to 400 and authorization errors. This stub handles only
        // these exception types and answers with the bare message as text; every other exception
        // stays unhandled.
        var status = executed.Exception switch
        {
            Volo.Abp.Domain.Entities.EntityNotFoundException => 404,
            UserFriendlyException or BusinessException => 403,
            _ => 0
        };
        if (status != 0)
        {
            executed.Result = new ContentResult { StatusCode = status, Content = executed.Exception!.Message };
            executed.ExceptionHandled = true;
        }
    }
}
