/*
 * Serves the page's data: a POST only re-renders the page, while the list handler asks the study
 * service for the studies linked to PatientId across all dates and returns them as JSON.
 */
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
    public virtual Task<IActionResult> OnPostAsync()
    {
        return Task.FromResult<IActionResult>(Page());
    }

    /// <summary>The patient's studies of every date, for the scan studies table of Index.js.</summary>
    public virtual async Task<IActionResult> OnGetListAsync()
    {
        // The query asks for studies of every date and for at most 1000 of them.
        var studies = await LazyServiceProvider.LazyGetRequiredService<IStudyAppService>().GetListAsync(new GetStudyListQuery
        {
            PatientRecordId = PatientId,
            IgnoreDateFilter = true,
            MaxResultCount = 1000
        }).ConfigureAwait(false);
        // Web defaults give camelCase property names, and the converter writes enum values as
        // their names rather than numbers.
        return new JsonResult(studies, new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } });
    }
}
