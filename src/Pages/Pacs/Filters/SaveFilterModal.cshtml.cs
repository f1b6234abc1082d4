/*
 * Renders the save-filter modal for signed-in users; GET supplies no model data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Melteria.Pacs.Web.Pages.Pacs.Filters
{
    [Authorize()]
    public class SaveFilterModalModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}
