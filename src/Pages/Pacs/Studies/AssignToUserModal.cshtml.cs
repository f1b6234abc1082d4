/*
 * Backs a modal that assigns one or more studies to up to three users. A GET loads the local user
 * list for the pickers. A POST sends the chosen user ids, the clear flag for each slot and the
 * parsed study ids to the study service as one command. A failed result is turned into a
 * BusinessException carrying the first error message.
 */
using Melteria.Masterdata.PagedResultToSelectTwo;
using Melteria.Pacs.Application.Contracts;
using Melteria.Pacs.Application.Contracts.Commands.Studies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public class AssignToUserModal : PacsPageModel
{
    /// <summary>
    /// Comma-separated study ids, bound from the query string on GET and from the form on POST; for
    /// example "x,y" becomes two Guids in OnPostAsync.
    /// </summary>
    [BindProperty(SupportsGet = true)]
    public string StudyIds { get; set; }

    [BindProperty(SupportsGet = true)]
    public bool IsMultiple { get; set; }

    [BindProperty(SupportsGet = true)]
    public Guid? FirstUserId { get; set; }

    [BindProperty(SupportsGet = true)]
    public Guid? SecondUserId { get; set; }

    [BindProperty(SupportsGet = true)]
    public Guid? ThirdUserId { get; set; }

    /// <summary>
    /// The clear flags bind only on POST, so their values come from the posted form, never the
    /// query string.
    /// </summary>
    [BindProperty]
    public bool ClearFirst { get; set; }

    [BindProperty]
    public bool ClearSecond { get; set; }

    [BindProperty]
    public bool ClearThird { get; set; }

    private readonly ILocalUserLookupAppService LocalUserLookupAppService;

    private readonly IStudyAppService StudyAppService;

    public IReadOnlyList<SelectTwoDto<Guid>> LocalUsers { get; set; }

    public AssignToUserModal(ILocalUserLookupAppService localUserLookupAppService, IStudyAppService studyAppService)
    {
        LocalUserLookupAppService = localUserLookupAppService;
        StudyAppService = studyAppService;
    }

    public async Task OnGetAsync()
    {
        var result = await LocalUserLookupAppService.GetLocalUsersSelectTwoListAsync().ConfigureAwait(false);
        LocalUsers = result.Value;
    }

    public async Task OnPostAsync()
    {
        // Every comma-separated piece must parse as a Guid; an empty or malformed piece makes
        // Guid.Parse throw before the service is called.
        var result = await StudyAppService.AssignToUserAsync(new AssignToUserCommand(
            FirstUserId: FirstUserId,
            SecondUserId: SecondUserId,
            ThirdUserId: ThirdUserId,
            ClearFirst: ClearFirst,
            ClearSecond: ClearSecond,
            ClearThird: ClearThird,
            StudyIds: StudyIds.Split(",").Select(x => Guid.Parse(x)).ToArray()
        )).ConfigureAwait(false);

        if (!result.IsSuccess)
        {
            throw new BusinessException(message: result.Errors.First().Message);
        }
    }
}
