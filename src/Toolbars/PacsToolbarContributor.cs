/*
 * Adds two view components to the main toolbar whenever that toolbar is configured, and leaves
 * other toolbars untouched.
 */
using System.Threading.Tasks;
using Melteria.Pacs.Web.Pages.Shared.Components.Notifications;
using Melteria.Pacs.Web.Pages.Shared.Components.ToolbarItems;
using Volo.Abp.AspNetCore.Mvc.UI.Theme.Shared.Toolbars;

namespace Melteria.Pacs.Web.Toolbars;

/// <summary>Puts the download icon and the notification bell on the main toolbar.</summary>
public class PacsToolbarContributor : IToolbarContributor
{
    public Task ConfigureToolbarAsync(ToolbarConfigurationContext context)
    {
        if (context.Toolbar.Name == StandardToolbars.Main)
        {
            // Each item names only a component type. The toolbar renders it by invoking that
            // component, as NotificationsViewComponent.Invoke does for the bell.
            context.Toolbar.Items.Add(new ToolbarItem(typeof(ToolbarItemsViewComponent)));
            context.Toolbar.Items.Add(new ToolbarItem(typeof(NotificationsViewComponent)));
        }
        return Task.CompletedTask;
    }
}
