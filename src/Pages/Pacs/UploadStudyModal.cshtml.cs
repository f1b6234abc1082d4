/*
 * Backs the study upload modal; its GET handler does nothing beyond requiring a signed-in user.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Melteria.Pacs.Web.Pages.Pacs
{
    [Authorize]
    public class UploadStudyModalModel : PageModel
    {
        public void OnGet()
        {

        }
    }
}
