/*
 * Renders the toolbar items view. The Widget attribute makes ABP include the component's two
 * scripts, including the websocket one, wherever this component is placed.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.AspNetCore.Mvc.UI.Widgets;

namespace Melteria.Pacs.Web.Pages.Shared.Components.ToolbarItems;

[Widget(ScriptFiles = ["/Pages/Shared/Components/ToolbarItems/Default.js", "/Pages/Shared/Components/ToolbarItems/websocket.js"])]
public class ToolbarItemsViewComponent : AbpViewComponent
{
    public async Task<IViewComponentResult> InvokeAsync()
    {
        return View("/Pages/Shared/Components/ToolbarItems/Default.cshtml");
    }
}
