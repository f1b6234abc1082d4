/*
 * Backs the template viewing modal; its GET handler only requires an authenticated user and loads
 * no data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Melteria.Pacs.Web.Pages.Reporting.Templates
{
    [Authorize]
    public class ViewTemplatesModalModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}
