// Stand-in for ABP's navigation (Volo.Abp.UI.Navigation): menus built by contributors, with the
// items that the current user may not see left out.
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Volo.Abp.Authorization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Users;

namespace Volo.Abp.UI.Navigation;

public interface IMenuContributor
{
    Task ConfigureMenuAsync(MenuConfigurationContext context);
}

public static class StandardMenus
{
    public const string Main = "Main";
    public const string User = "User";
}

public class AbpNavigationOptions
{
    public List<IMenuContributor> MenuContributors { get; } = new();
}

public class MenuConfigurationContext(ApplicationMenu menu, IServiceProvider serviceProvider)
{
    public ApplicationMenu Menu { get; } = menu;

    public IServiceProvider ServiceProvider { get; } = serviceProvider;

    public IStringLocalizer GetLocalizer<T>() => ServiceProvider.GetRequiredService<IStringLocalizer<T>>();
}

public interface IHasMenuItems
{
    List<ApplicationMenuItem> Items { get; }
}

public class ApplicationMenu(string name) : IHasMenuItems
{
    public string Name { get; } = name;

    public List<ApplicationMenuItem> Items { get; } = new();

    public ApplicationMenu AddItem(ApplicationMenuItem item)
    {
        Items.Add(item);
        return this;
    }
}

public class ApplicationMenuItem(
    string name,
    string displayName,
    string? url = null,
    string? icon = null,
    int order = 1000,
    string? target = null,
    string? requiredPermissionName = null) : IHasMenuItems
{
    public string Name { get; } = name;
    public string DisplayName { get; set; } = displayName;
    public string? Url { get; set; } = url;
    public string? Icon { get; set; } = icon;
    public int Order { get; set; } = order;
    public string? Target { get; set; } = target;
    public List<string> RequiredPermissions { get; } = requiredPermissionName == null ? [] : [requiredPermissionName];
    public bool RequiresAuthentication { get; private set; }
    public List<ApplicationMenuItem> Items { get; } = new();

    public ApplicationMenuItem AddItem(ApplicationMenuItem item)
    {
        Items.Add(item);
        return this;
    }

    public ApplicationMenuItem RequirePermissions(params string[] permissionNames)
    {
        RequiredPermissions.AddRange(permissionNames);
        return this;
    }

    public ApplicationMenuItem RequireAuthenticated()
    {
        RequiresAuthentication = true;
        return this;
    }
}

public static class ApplicationMenuExtensions
{
    public const string AdministrationName = "Abp.Application.Main.Administration";

    /// <summary>The administration item of a menu, added (empty, with its own label) the first time it is asked for.</summary>
    public static ApplicationMenuItem GetAdministration(this ApplicationMenu menu)
    {
        var item = menu.Items.FirstOrDefault(x => x.Name == AdministrationName);
        if (item == null)
        {
            item = new ApplicationMenuItem(AdministrationName, "Administration", icon: "fa fa-wrench", order: int.MaxValue);
            menu.AddItem(item);
        }
        return item;
    }
}

public interface IMenuManager
{
    Task<ApplicationMenu> GetAsync(string name);
}

public class MenuManager(IOptions<AbpNavigationOptions> options, IServiceProvider serviceProvider,
    ICurrentUser currentUser, IAuthorizationService authorizationService) : IMenuManager
{
    public async Task<ApplicationMenu> GetAsync(string name)
    {
        var menu = new ApplicationMenu(name);
        var context = new MenuConfigurationContext(menu, serviceProvider);
        foreach (var contributor in options.Value.MenuContributors)
        {
            await contributor.ConfigureMenuAsync(context).ConfigureAwait(false);
        }
        await FilterAsync(menu).ConfigureAwait(false);
        return menu;
    }

    /// <summary>Drops the items the user may not see, then the groups that are left with no url and no items.</summary>
    private async Task FilterAsync(IHasMenuItems parent)
    {
        foreach (var item in parent.Items.ToList())
        {
            var visible = !(item.RequiresAuthentication && !currentUser.IsAuthenticated);
            foreach (var permission in item.RequiredPermissions)
            {
                visible = visible && await authorizationService.IsGrantedAsync(permission).ConfigureAwait(false);
            }
            if (visible)
            {
                await FilterAsync(item).ConfigureAwait(false);
            }
            if (!visible || (item.Url == null && item.Items.Count == 0))
            {
                parent.Items.Remove(item);
            }
        }
        var ordered = parent.Items.OrderBy(x => x.Order).ToList();
        parent.Items.Clear();
        parent.Items.AddRange(ordered);
    }
}
