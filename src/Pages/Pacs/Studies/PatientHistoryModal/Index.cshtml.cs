using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Volo.Abp.Application.Dtos;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Melteria.Pacs.Pages.Pacs.Mpps;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Volo.Abp.Auditing;
using Melteria.Pacs.Permissions;
using Volo.Abp.Validation.StringValues;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies.PatientHistoryModal;


public class Index : PagedPacsPageModel
{
    /// <summary>
    /// Rendered into the hidden input with id patientId.
    /// </summary>
    public Guid PatientId { get; set; }

    /// <summary>
    /// A post only re-renders the page; nothing is stored here.
    /// </summary>
    public virtual Task<IActionResult> OnPostAsync()
    {
        return Task.FromResult<IActionResult>(Page());
    }
}
