/*
 * Feeds the send-to-patient study list. GET loads the branch, modality, local user and study
 * status choices for the filters, and a separate List handler returns the matching studies as JSON
 * for client-side requests.
 */
using Microsoft.AspNetCore.Authorization;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Melteria.Pacs.Pacs.Study;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Users;
using Melteria.Pacs.Web.Pages.Pacs.Studies;

namespace Melteria.Pacs.Web.Pages.PatientPortal.SendToPatient;

[Authorize]
public class IndexModel : PacsPageModel
{
    public IReadOnlyList<BranchDto> BranchList { get; set; }
    public IReadOnlyList<string> ModalityList { get; set; }
    public IReadOnlyList<SelectTwoDto<System.Guid>> LocalUsers { get; set; }

    public Dictionary<int, string> StatusList { get; set; }

    public IBranchAppService BranchAppService => LazyServiceProvider.LazyGetRequiredService<IBranchAppService>();
    public IStudyAppService StudyAppService => LazyServiceProvider.LazyGetRequiredService<IStudyAppService>();
    public ILocalUserLookupAppService LocalUserLookupAppService => LazyServiceProvider.LazyGetRequiredService<ILocalUserLookupAppService>();

	public async Task OnGetAsync()
	{
        var branchesResult = await BranchAppService.GetListAsync(new GetBranchesListQuery { MaxResultCount = 1000 }).ConfigureAwait(false);
		// All returned branches are listed, with no filtering by user authority.
		BranchList = branchesResult.Items;

		ModalityList = await StudyAppService.GetModalityListAsync().ConfigureAwait(false);

		var localUsersResult = await LocalUserLookupAppService.GetLocalUsersSelectTwoListAsync().ConfigureAwait(false);
		LocalUsers = localUsersResult.Value;

		// Maps each StudyStatus member's numeric value to its name, giving filter options keyed by
		// number; for example, a member with value 2 becomes the entry 2 mapped to that member's
		// name.
		StatusList = Enum.GetValues(typeof(StudyStatus))
									.Cast<StudyStatus>()
									.ToDictionary(t => (int)t, t => t.ToString());
	}

	/// <summary>
	/// Razor Pages routes requests with handler=List here. The bound filter is turned into a study
	/// query, and the service's result is serialized as JSON.
	/// </summary>
	public async Task<JsonResult> OnGetListAsync(StudyListFilter filter)
	{
		return new JsonResult(await StudyAppService.GetListAsync(filter.ToQuery()).ConfigureAwait(false));
	}

}
