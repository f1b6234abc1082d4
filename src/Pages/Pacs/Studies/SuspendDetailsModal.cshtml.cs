/*
 * Turns the SuspendedData query string, a JSON text, into a SuspendedDataDto for display, matching
 * property names case-insensitively.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Domain.Entities;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;
[Authorize]
public class SuspendDetailsModal : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public string SuspendedData { get; set; }

    public SuspendedDataDto SuspendedDataDto { get; set; }

    public Task OnGetAsync()
    {
        if (!string.IsNullOrEmpty(SuspendedData))
        {
            SuspendedDataDto = new SuspendedDataDto(false, false, false, string.Empty);
        }

        // Missing or invalid JSON makes Deserialize throw, and the catch falls back to a DTO with
        // all three flags false and an empty comment, so bad input never reaches the view as an
        // exception.
        try
        {
            var options = new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };
            SuspendedDataDto = System.Text.Json.JsonSerializer.Deserialize<SuspendedDataDto>(SuspendedData, options);
        }
        catch
        {
            SuspendedDataDto = new SuspendedDataDto(false, false, false, string.Empty);
        }

        return Task.CompletedTask;
    }
}
