/*
 * Prepares the form for creating or editing a study-arrival subscription. It narrows the branch
 * list to the branches the current user holds authority over and loads the modality list. When an
 * Id is given, it also picks that subscription out of the user's own subscriptions. Services are
 * resolved lazily on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AbpExt.BranchAuthority.Abstractions;
using Melteria.Pacs.Pacs.Study;
using Melteria.Pacs.Pacs.Subscription;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public class ArrivalSubscriptionModalModel : PacsPageModel
{
	[HiddenInput]
	[BindProperty(SupportsGet = true)]
	public Guid Id { get; set; }
	public IReadOnlyList<BranchDto> BranchList { get; set; } = Array.Empty<BranchDto>();
	public IReadOnlyList<string> ModalityList { get; set; } = Array.Empty<string>();
	public StudyArrivalSubscriptionDto Subscription { get; set; }

	public IBranchAppService BranchAppService => LazyServiceProvider.LazyGetRequiredService<IBranchAppService>();
	public IStudyAppService StudyAppService => LazyServiceProvider.LazyGetRequiredService<IStudyAppService>();
	public IBranchAuthorityStore BranchAuthorityStore => LazyServiceProvider.LazyGetRequiredService<IBranchAuthorityStore>();
	public IStudySubscriptionAppService StudySubscriptionAppService => LazyServiceProvider.LazyGetRequiredService<IStudySubscriptionAppService>();

	public async Task OnGetAsync()
	{
		Dictionary<Guid, string> userBranches = await BranchAuthorityStore.GetUserAuthorityBranchConfigurationsAsync(CurrentUser.Id.Value).ConfigureAwait(false);

		var branchesResult = await BranchAppService.GetListAsync(new GetBranchesListQuery { MaxResultCount = 1000 }).ConfigureAwait(false);
		// Keeps only the branches whose id is a key in the user's authority map, and only among
		// the up to 1000 branches the query requests.
		BranchList = [.. branchesResult.Items.Where(x => userBranches.ContainsKey(x.Id))];

		ModalityList = await StudyAppService.GetModalityListAsync().ConfigureAwait(false);

		// An empty Guid means a new subscription. Subscription stays null in that case, and also
		// when the Id matches none of the user's own subscriptions.
		if (Id != default)
		{
			var subs = await StudySubscriptionAppService.GetMyArrivalSubscriptionsAsync().ConfigureAwait(false);
			Subscription = subs.FirstOrDefault(s => s.Id == Id);
		}
	}
}
