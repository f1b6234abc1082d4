/*
 * Renders the dark theme partial from its fixed view path, passing no model.
 */
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Shared.Components.DefaultDarkTheme;

public class DefaultDarkThemeViewComponent : AbpViewComponent
{
	public IViewComponentResult Invoke()
	{
		return View("/Pages/Shared/Components/DefaultDarkTheme/Default.cshtml");
	}
}
