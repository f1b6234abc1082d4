/*
 * Shows the tenant template base path on GET and, on POST, uploads the posted files into the named
 * folder through the templates service.
 */
using Microsoft.AspNetCore.Authorization;
using Melteria.Pacs.Reporting;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Content;

namespace Melteria.Pacs.Web.Pages.Pacs.TenantTemplates;

[Authorize("TenantTemplate.View")]
public class IndexModel : PacsPageModel
{
    [BindProperty]
    public string FolderName { get; set; }

    [BindProperty]
    public List<RemoteStreamContent> Files { get; set; }

    public string TemplatesBasePath { get; set; }

    private ITemplatesAppService TemplatesAppService => LazyServiceProvider.LazyGetRequiredService<ITemplatesAppService>();

    public async Task OnGetAsync()
    {
        TemplatesBasePath = await TemplatesAppService.GetTenantTemplatesBasePathAsync().ConfigureAwait(false);
    }

    public async Task<IActionResult> OnPostAsync()
    {
        // An invalid model state returns the same page and skips the upload entirely.
        if (!ModelState.IsValid)
        {
            return Page();
        }

        await TemplatesAppService.UploadTenantTemplatesAsync(FolderName, Files).ConfigureAwait(false);

        // Redirecting back to GET after a successful upload means a browser refresh will not
        // resubmit the files.
        return RedirectToPage();
    }
}
