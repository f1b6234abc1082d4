/*
 * Shows the current user's template base path and the signature folder beneath it. On POST, it
 * uploads the posted files into the named folder as user templates.
 */
using Microsoft.AspNetCore.Authorization;
using Melteria.Pacs.Reporting;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Content;

namespace Melteria.Pacs.Web.Pages.Pacs.UserTemplates;


[Authorize("UserTemplate.View")]
public class IndexModel : PacsPageModel
{
    [BindProperty]
    public string FolderName { get; set; }

    [BindProperty]
    public List<RemoteStreamContent> Files { get; set; }

    public string TemplatesBasePath { get; set; }

    public string SignatureDirectoryFullPath { get; set; }

    private ITemplatesAppService TemplatesAppService => LazyServiceProvider.LazyGetRequiredService<ITemplatesAppService>();

    public async Task OnGetAsync()
    {
        TemplatesBasePath = await TemplatesAppService.GetUserTemplatesBasePathAsync().ConfigureAwait(false);
        // EnsureEndsWith adds a slash only when one is missing, so a base of "/u/tpl" and a base
        // of "/u/tpl/" both give "/u/tpl/Signature/".
        SignatureDirectoryFullPath = $"{TemplatesBasePath.EnsureEndsWith('/')}{"Signature".EnsureEndsWith('/')}";
    }

    public async Task<IActionResult> OnPostAsync()
    {
        if (!ModelState.IsValid)
        {
            return Page();
        }

        await TemplatesAppService.UploadUserTemplateAsync(FolderName, Files).ConfigureAwait(false);

        // Redirecting after the upload reloads both paths through GET.
        return RedirectToPage();
    }
}
