/*
 * Binds StudyId from the query string for the subscribe modal view; GET completes at once without
 * loading anything.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;
[Authorize]
public class SubscribeModalModel : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid StudyId { get; set; }

    public Task OnGetAsync()
    {
        return Task.CompletedTask;
    }
}
