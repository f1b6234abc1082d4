/*
 * Fills the main dashboard's filter data on each GET: the branch list and the modality names, both
 * fetched from the application services.
 */
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Pages.Dashboards
{
    [Authorize()]
    public class IndexModel : PacsPageModel
    {
        public IReadOnlyList<string> ModalityList { get; set; }

        public IReadOnlyList<BranchDto> BranchList { get; set; }

        public IBranchAppService BranchAppService => LazyServiceProvider.LazyGetRequiredService<IBranchAppService>();

        public IStudyAppService StudyAppService => LazyServiceProvider.LazyGetRequiredService<IStudyAppService>();

        public async Task OnGetAsync()
        {
            // Requests a single page with MaxResultCount 1000 and keeps only the returned Items,
            // so no further pages are fetched.
            var branchList = await BranchAppService.GetListAsync(new GetBranchesListQuery { MaxResultCount = 1000 }).ConfigureAwait(false);
            BranchList = branchList.Items;

            ModalityList = await StudyAppService.GetModalityListAsync().ConfigureAwait(false);
        }
    }
}
