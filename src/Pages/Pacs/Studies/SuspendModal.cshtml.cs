/*
 * Backs the suspend study modal. GET loads the study's current suspension data and flag, throwing
 * an EntityNotFoundException if the study cannot be read. POST sends the posted flags and comment
 * with StudyId as one suspend command, throwing a BusinessException with the first error on
 * failure.
 */
using Melteria.Pacs.Application.Contracts;
using Melteria.Pacs.Application.Contracts.Commands.Studies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Domain.Entities;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public class SuspendModalModel : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid StudyId { get; set; }

    [BindProperty]
    public SuspendedDataDto Data { get; set; }

    /// <summary>
    /// Filled only on GET from the study; it is not bound, so it is false on POST.
    /// </summary>
    public bool Suspended { get; set; }

    private readonly IStudyAppService StudyAppService;
    public SuspendModalModel(IStudyAppService studyAppService)
    {
        StudyAppService = studyAppService;
    }

    public async Task OnGetAsync()
    {
        var result = await StudyAppService.GetAsync(StudyId).ConfigureAwait(false);
        if (result.IsFailed)
        {
            throw new EntityNotFoundException(result.Errors.First().Message);
        }
        Data = result.Value.SuspendedData;
        Suspended = result.Value.Suspended;
    }

    public async Task OnPostAsync()
    {
        // Data must have been posted, because a null Data makes these property reads throw.
        var result = await StudyAppService.SuspendStudyAsync(new SuspendStudyCommand(
            StudyId: StudyId,
            MissingScanImages: Data.MissingScanImages,
            MissingOldScans: Data.MissingOldScans,
            MissingPatientHistoryOrReport: Data.MissingPatientHistoryOrReport,
            Comment: Data.Comment
        )).ConfigureAwait(false);

        if (!result.IsSuccess)
        {
            throw new BusinessException(message: result.Errors.First().Message);
        }
    }
}
