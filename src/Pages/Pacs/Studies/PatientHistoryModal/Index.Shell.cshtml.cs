/*
 * Partial patient history modal page that binds PatientId from the query string; its GET does no
 * work.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies.PatientHistoryModal;

[Authorize]
public partial class Index : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid PatientId { get; set; }

    public void OnGet()
    {
    }
}
