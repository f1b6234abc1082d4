/*
 * Backs the split study modal under the Pacs.study.CanSplitStudies policy. GET asks the study
 * service for a split plan for StudyId and sets either Plan or LoadError for the view. The page is
 * rendered in both cases rather than throwing.
 */
using Melteria.Pacs.Application.Contracts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Domain.Entities;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize("Pacs.study.CanSplitStudies")]
public class SplitStudyModal : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid StudyId { get; set; }

    public SplitStudyPlanDto Plan { get; set; }

    public string LoadError { get; set; }

    private readonly IStudyAppService _studyAppService;

    public SplitStudyModal(IStudyAppService studyAppService)
    {
        _studyAppService = studyAppService;
    }

    public virtual async Task<IActionResult> OnGetAsync()
    {
        var result = await _studyAppService.GetSplitPlanAsync(StudyId).ConfigureAwait(false);

        if (result.IsSuccess)
        {
            Plan = result.Value;
        }
        else
        {
            // Uses the first error message when there is one, otherwise a fixed fallback text.
            LoadError = result.Errors?.Count > 0
                ? result.Errors[0].Message
                : "Failed to load split plan";
        }

        return Page();
    }
}
