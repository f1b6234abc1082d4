using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public class ArrivalSubscriptionsModel : PacsPageModel
{
	public Task OnGetAsync() => Task.CompletedTask;
}
