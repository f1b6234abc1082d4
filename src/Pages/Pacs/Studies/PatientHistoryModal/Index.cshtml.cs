using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Volo.Abp.Application.Dtos;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Melteria.Pacs.Permissions;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies.PatientHistoryModal;


public partial class Index : PacsPageModel
{
    /// <summary>
    /// A post only re-renders the page; nothing is stored here.
    /// </summary>
    public virtual Task<IActionResult> OnPostAsync()
    {
        return Task.FromResult<IActionResult>(Page());
    }
}
