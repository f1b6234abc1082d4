/*
 * Backs a modal that sets one priority on a list of studies. GET fills the priority dropdown from
 * the PriorityStatus enum. POST parses the comma-separated StudyIds into Guids and sends them with
 * the chosen Priority as one command, throwing a BusinessException with the first error if it
 * fails.
 */
using Melteria.Pacs.Application.Contracts;
using Melteria.Pacs.Application.Contracts.Commands.Studies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Volo.Abp;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public class ChangePriorityModalModel : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public string StudyIds { get; set; }

    [BindProperty]
    public PriorityStatus Priority { get; set; }

    private readonly IStudyAppService StudyAppService;

    public List<SelectListItem> PriorityList { get; set; } = new List<SelectListItem>();

    public ChangePriorityModalModel(IStudyAppService studyAppService)
    {
        StudyAppService = studyAppService;
    }

    public async Task OnGetAsync()
    {
        // Each option shows the enum name and carries its integer value as text, which model
        // binding turns back into a PriorityStatus on POST.
        PriorityList = Enum.GetValues(typeof(PriorityStatus)).Cast<PriorityStatus>().Select(x => new SelectListItem(x.ToString(), ((int)x).ToString())).ToList();
    }

    public async Task OnPostAsync()
    {
        var result = await StudyAppService.ChangeListOfStudiesPriorityAsync(new ChangeListOfStudiesPriorityCommand(StudyIds.Split(",").Select(x => Guid.Parse(x)).ToList(), Priority)).ConfigureAwait(false);
        if (!result.IsSuccess)
        {
            throw new BusinessException(message: result.Errors.First().Message);
        }
    }
}
