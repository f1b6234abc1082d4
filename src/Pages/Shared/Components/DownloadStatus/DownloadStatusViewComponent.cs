/*
 * Renders the download status partial from its fixed view path, passing no model.
 */
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Shared.Components.DownloadStatus;

public class DownloadStatusViewComponent : AbpViewComponent
{
	public IViewComponentResult Invoke()
	{
		return View("/Pages/Shared/Components/DownloadStatus/Default.cshtml");
	}
}
