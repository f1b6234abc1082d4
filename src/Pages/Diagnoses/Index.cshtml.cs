/*
 * Serves the diagnoses list page to signed-in users; the handler loads no data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Melteria.Pacs.Web.Pages.Diagnoses
{
    [Authorize()]
    public class IndexModel : PageModel
    {
        public void OnGet()
        {

        }
    }
}
