/*
 * Sends any GET of the PACS index page straight on to the studies list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Pacs;

[Authorize]
public class IndexModel : PacsPageModel
{
    public IActionResult OnGet()
    {
        return Redirect("/Pacs/Studies");
    }
}
