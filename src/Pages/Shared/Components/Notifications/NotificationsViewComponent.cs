/*
 * Renders the notifications view from a fixed path so the toolbar can show it.
 */
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Shared.Components.Notifications;

public class NotificationsViewComponent : AbpViewComponent
{
	public IViewComponentResult Invoke()
	{
		return View("/Pages/shared/Components/Notifications/Default.cshtml");
	}
}
