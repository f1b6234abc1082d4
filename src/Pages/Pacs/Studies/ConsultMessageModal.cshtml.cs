/*
 * Binds ConsultId from the query string for the consult message modal view.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;
[Authorize]
public class ConsultMessageModal : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid ConsultId { get; set; }
}
