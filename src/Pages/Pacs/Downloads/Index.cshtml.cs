/*
 * Renders the downloads page for signed-in users; its GET handler does no work.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Melteria.Pacs.Web.Pages.Pacs.Downloads
{
    [Authorize()]
    public class IndexModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}
