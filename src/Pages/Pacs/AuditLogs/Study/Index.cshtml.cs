/*
 * Prepares the filter choices for the study audit log page, which requires the
 * AuditLogs.CanShowAuditLogs policy: branches, modality names and local users.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melteria.Masterdata.Users;
using Microsoft.AspNetCore.Authorization;

namespace Melteria.Pacs.Web.Pages.Pacs.AuditLogs.Study
{
    [Authorize("AuditLogs.CanShowAuditLogs")]
    public class IndexModel : PacsPageModel
    {
        public IReadOnlyList<BranchDto> BranchList { get; set; }

        public IReadOnlyList<string> ModalityList { get; set; }

        public IReadOnlyList<Melteria.Masterdata.PagedResultToSelectTwo.SelectTwoDto<System.Guid>> LocalUsers { get; set; }

        public IBranchAppService BranchAppService => LazyServiceProvider.LazyGetRequiredService<IBranchAppService>();

        public IStudyAppService StudyAppService => LazyServiceProvider.LazyGetRequiredService<IStudyAppService>();

        public ILocalUserLookupAppService LocalUserLookupAppService => LazyServiceProvider.LazyGetRequiredService<ILocalUserLookupAppService>();

        public async Task OnGetAsync()
        {
            // Capped at 1000 branches in a single request; further pages are not requested.
            var branchList = await BranchAppService.GetListAsync(new GetBranchesListQuery { MaxResultCount = 1000 }).ConfigureAwait(false);
            BranchList = branchList.Items;

            ModalityList = await StudyAppService.GetModalityListAsync().ConfigureAwait(false);

            // The three lookups run one after another, each awaited before the next one starts.
            var userList = await LocalUserLookupAppService.GetLocalUsersSelectTwoListAsync().ConfigureAwait(false);

            LocalUsers = userList.Value;
        }
    }
}
