/*
 * Lists the current user's arrival subscriptions and builds a branch id-to-name lookup from up to
 * 1000 branches for displaying them.
 */
using Melteria.Pacs.Pacs.Subscription;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public class ArrivalSubscriptionsModel : PacsPageModel
{
	public List<StudyArrivalSubscriptionDto> Subscriptions { get; set; } = new();

	/// <summary>Branch id to name, for the subscriptions' branches.</summary>
	public Dictionary<Guid, string> BranchNames { get; set; } = new();

	public async Task OnGetAsync()
	{
		Subscriptions = await LazyServiceProvider.LazyGetRequiredService<IStudySubscriptionAppService>().GetMyArrivalSubscriptionsAsync().ConfigureAwait(false);
		var branches = await LazyServiceProvider.LazyGetRequiredService<IBranchAppService>().GetListAsync(new GetBranchesListQuery { MaxResultCount = 1000 }).ConfigureAwait(false);
		// ToDictionary needs unique ids. A subscription whose branch is not among the fetched
		// branches has no name entry.
		BranchNames = branches.Items.ToDictionary(x => x.Id, x => x.Name);
	}
}
