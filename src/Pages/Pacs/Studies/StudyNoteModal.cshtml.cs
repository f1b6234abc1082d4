/*
 * Backs the study note modal. GET loads the study and shows its note. POST checks that the study
 * can still be read before saving the posted note. A study that cannot be read surfaces as an
 * EntityNotFoundException, and a failed save as a BusinessException.
 */
using Melteria.Pacs.Application.Contracts;
using Melteria.Pacs.Application.Contracts.Commands.Studies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Domain.Entities;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public class StudyNoteModal : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid StudyId { get; set; }

    [BindProperty]
    public string StudyNote { get; set; }

    private IStudyAppService StudyAppService;

    public StudyNoteModal(IStudyAppService studyAppService)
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

        // A null note becomes an empty string, so the editor starts blank.
        StudyNote = result.Value.StudyNote ?? string.Empty;
    }

    public async Task OnPostAsync()
    {
        // Re-reads the study so that a missing id fails as not-found before any update is tried.
        var result = await StudyAppService.GetAsync(StudyId).ConfigureAwait(false);
        if (result.IsFailed)
        {
            throw new EntityNotFoundException(result.Errors.First().Message);
        }

        var updateRes = await StudyAppService.SetStudyNoteAsync(new SetStudyNoteCommand(StudyNote, StudyId)).ConfigureAwait(false);
        if (updateRes.IsFailed)
        {
            throw new BusinessException(message: updateRes.Errors.First().Message);
        }
    }
}
