/*
 * Backs the consult modal. The study id, code and patient name come from the query string, and GET
 * loads the users who can be consulted into ConsultableUsers for the view's picker.
 */
using Melteria.Masterdata.PagedResultToSelectTwo;
using Melteria.Pacs.Application.Contracts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;
[Authorize]
public class ConsultModal : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid StudyId { get; set; }

    [BindProperty(SupportsGet = true)]
    public string StudyCode { get; set; }

    [BindProperty(SupportsGet = true)]
    public string PatientName { get; set; }

    private readonly ILocalUserLookupAppService LocalUserLookupAppService;
    public ConsultModal(ILocalUserLookupAppService localUserLookupAppService)
    {
        LocalUserLookupAppService = localUserLookupAppService;
    }

    /// <summary>
    /// Set only by OnGetAsync, so it is null on any other request.
    /// </summary>
    public IReadOnlyList<SelectTwoDto<Guid>> ConsultableUsers { get; set; }


    public async Task OnGetAsync()
    {
        var result = await LocalUserLookupAppService.GetConsultableUsersSelectTwoListAsync().ConfigureAwait(false);

        ConsultableUsers = result.Value;
    }
}
