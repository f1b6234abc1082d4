/*
 * Builds the main and user menus of the Pacs web UI from a localizer and permission names.
 * ConfigureMenuAsync checks the menu's name and passes the context to one of two private builders,
 * leaving any other menu unchanged. The main-menu builder adds three top-level groups and several
 * administration entries, and reads a setting to decide whether a DICOM engine link appears. The
 * user-menu builder replaces the account-manage and logout entries with its own versions and adds
 * template and preference links.
 */
using Melteria.Pacs.Localization;
using Melteria.Shared.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Threading;
using Volo.Abp.UI.Navigation;
using Volo.Abp.Settings;
using System;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Menus;

public class PacsMenuContributor : IMenuContributor
{
    public async Task ConfigureMenuAsync(MenuConfigurationContext context)
    {
        if (context.Menu.Name == StandardMenus.Main)
        {
            await ConfigureMainMenuAsync(context).ConfigureAwait(false);
        }
        else if (context.Menu.Name == StandardMenus.User)
        {
            await ConfigureUserMenuAsync(context).ConfigureAwait(false);
        }
    }

    private async Task ConfigureMainMenuAsync(MenuConfigurationContext context)
    {
        var l = context.GetLocalizer<PacsResource>();

        // The studies group uses the Menu:Studies text as its own label, and its first child has
        // the same text; only the arrival-subscriptions child requires a permission.
        context.Menu.AddItem(
                new ApplicationMenuItem("Pacs", l["Menu:Studies"])
                    .AddItem(new ApplicationMenuItem("studies", l["Menu:Studies"], "/Pacs/Studies"))
                    .AddItem(new ApplicationMenuItem("downloads", l["Menu:Downloads"], "/Pacs/Downloads"))
                    .AddItem(new ApplicationMenuItem("arrivalSubscriptions", l["ArrivalSubscription"], "/Pacs/Studies/ArrivalSubscriptions",
                        requiredPermissionName: "Pacs.study.Subscription.SubscribeToArrival"))
            );

        // Both dashboard links check the same Statistics.DashboardPage permission, so a user sees
        // both or neither.
        context.Menu.AddItem(
                new ApplicationMenuItem("Pacs", l["Menu:Dashboards"])
                    .AddItem(new ApplicationMenuItem("studyStatistics", l["Menu:Dashboards:StudyStatistics"], "/Dashboards/Index",
                        requiredPermissionName: "Statistics.DashboardPage"))
                    .AddItem(new ApplicationMenuItem("imagingDashboard", l["Menu:Dashboards:ImagingDashboard"], "/Dashboards/Imaging",
                        requiredPermissionName: "Statistics.DashboardPage"))
            );

        context.Menu.AddItem(
                new ApplicationMenuItem("Pacs", l["Menu:PatientPortal"])
                    .AddItem(new ApplicationMenuItem("SendToPatient", l["Menu:PatientPortal:SendToPatient"], "/PatientPortal/SendToPatient/Index",
                        requiredPermissionName: "PatientPortal.ShowPatientPortalMenu"))
            );


        // Entries below go into ABP's administration menu; each uses order int.MaxValue - 1000,
        // which sorts it after items with smaller order values.
        var administrationMenu = context.Menu.GetAdministration();

        administrationMenu.AddItem(
            new ApplicationMenuItem("tenantTemplates", l["Menu:TenantTemplates"], "/Pacs/TenantTemplates", "fa fa-file", int.MaxValue - 1000)
            .RequirePermissions("TenantTemplate.View")
            .RequireAuthenticated()
        );

        // Audit logs is a parent with no URL; its two children require different permissions, so a
        // user may see one log page without the other.
        administrationMenu.AddItem(
            new ApplicationMenuItem(
                "auditLogs",
                l["Menu:AuditLogs"],
                icon: "fa fa-history",
                order: int.MaxValue - 1000
            ).AddItem(
                    new ApplicationMenuItem("studyLogs", l["Menu:AuditLogs:StudyLogs"], "/Pacs/AuditLogs/Study")
                    .RequirePermissions("AuditLogs.CanShowAuditLogs")
                    .RequireAuthenticated()
                ).AddItem(
                    new ApplicationMenuItem("localUserLogs", l["Menu:AuditLogs:UserLogs"], "/Pacs/AuditLogs/LocalUser")
                    .RequirePermissions("AuditLogs.CanShowSysytemUserLogs")
                    .RequireAuthenticated()
                )
        );

        administrationMenu.AddItem(
            new ApplicationMenuItem(
            "diagnosis",
            l["Menu:Diagnosis"],
            "/Diagnoses/Index",
            icon: "fas fa-diagnoses",
            order: int.MaxValue - 1000)
                .RequirePermissions("Pacs.Diagnosis")
                .RequireAuthenticated()
        );

        administrationMenu.AddItem(
            new ApplicationMenuItem(
            "autoAssignPerformingPhysician",
            l["Menu:AutoAssignPerformingPhysician"],
            "/AutoAssignPerformingPhysician/Index",
            icon: "fas fa-user-md",
            order: int.MaxValue - 1000)
                .RequirePermissions("Pacs.AutoAssignPerformingPhysician")
                .RequireAuthenticated()
        );

        // The engine address is read through ISettingProvider each time the menu is built; a null
        // or blank value leaves the link out.
        var dicomEngineUrl = await context.ServiceProvider
            .GetRequiredService<ISettingProvider>()
            .GetOrNullAsync("Pacs.PacsEngineUrl")
            .ConfigureAwait(false);

        if (!dicomEngineUrl.IsNullOrWhiteSpace())
        {
            // EnsureEndsWith adds a slash only when one is missing, so a stored host:8042 and
            // host:8042/ both become host:8042/ui/app/; the link opens in a new browser tab.
            administrationMenu.AddItem(
                new ApplicationMenuItem(
                    "dicomEngine",
                    l["Menu:DicomEngine"],
                    dicomEngineUrl!.EnsureEndsWith('/') + "ui/app/",
                    icon: "fas fa-server",
                    order: int.MaxValue - 1000,
                    target: "_blank")
                    .RequirePermissions("CanAccessManagement")
                    .RequireAuthenticated()
            );
        }
    }

    private async Task ConfigureUserMenuAsync(MenuConfigurationContext context)
    {
        var l = context.GetLocalizer<PacsResource>();

        // The existing Account.Manage item is removed first, so the menu keeps a single entry with
        // that name, and it points at the tenant's authorization address.
        context.Menu.Items.RemoveAll(x => x.Name == "Account.Manage");
        context.Menu.AddItem(
            new ApplicationMenuItem(
                "Account.Manage",
                l["MyAccount"],
                $"{context.ServiceProvider.GetRequiredService<IConfiguration>().GetTanantAuthorizationUrl(context.ServiceProvider.GetRequiredService<ICurrentTenant>()).EnsureEndsWith('/')}" +
                $"Account/Manage?returnUrl={(context.GetHttpContext().Request.IsHttps ? "https://" : "http://")}{context.GetHttpContext().Request.Host.Value}",
                icon: "fa fa-cog",
                order: 1000,
                target: "_blank").RequireAuthenticated());

        // User templates require the UserTemplate.View permission, while the preferences entry
        // below only needs a signed-in user.
        context.Menu.AddItem(
            new ApplicationMenuItem(
            "userTemplates",
            l["Menu:UserTemplates"],
            "/Pacs/UserTemplates",
            "fa fa-file",
            int.MaxValue - 1000)
            .RequirePermissions("UserTemplate.View")
            .RequireAuthenticated()
        );

        context.Menu.AddItem(
            new ApplicationMenuItem(
            "preferences",
            l["Menu:Preferences"],
            "/UserPreferences/Index",
            "fa fa-star",
            int.MaxValue - 1000)
                .RequireAuthenticated()
            );

        // As with Account.Manage, the existing logout item is removed first, so the re-added one,
        // with its own icon and late order, does not sit beside it.
        context.Menu.Items.RemoveAll(x => x.Name == "Account.Logout");
        context.Menu.AddItem(
            new ApplicationMenuItem(
                "Account.Logout",
                l["Logout"],
                url: "~/Account/Logout",
                icon: "fas fa-power-off",
                order: int.MaxValue - 1000)
                .RequireAuthenticated()
                );
    }
}
