/*
 * Backs the merge studies modal, reachable only under the Pacs.study.CanMergeStudies policy.
 * StudyIds binds from the posted form only, and both handlers simply render the page.
 */
using Melteria.Pacs.Application.Contracts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize("Pacs.study.CanMergeStudies")]
public class MergeStudiesModal : PacsPageModel
{
    [BindProperty]
    public List<Guid> StudyIds { get; set; } = new();

    private readonly IStudyAppService _studyAppService;

    public MergeStudiesModal(IStudyAppService studyAppService)
    {
        _studyAppService = studyAppService;
    }

    public virtual async Task<IActionResult> OnGetAsync()
    {
        return Page();
    }

    public virtual async Task<IActionResult> OnPostAsync()
    {
        return Page();
    }
}
