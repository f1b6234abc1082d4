using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Melteria.Pacs.Localization;
using Melteria.Pacs.Permissions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

namespace Melteria.Pacs.Web.Pages.AutoAssignPerformingPhysician
{
    public partial class IndexModel : PacsPageModel
    {
        private readonly IBranchAppService _branchesAppService;
        private readonly IModalityGroupLookupAppService _modalitiesAppService;
        private readonly IAutoAssignPerformingPhysicianAppService _autoAssignPerformingPhysicianAppService;

        public IndexModel(
            IBranchAppService branchesAppService,
            IModalityGroupLookupAppService modalitiesAppService,
            IAutoAssignPerformingPhysicianAppService autoAssignPerformingPhysicianAppService)
        {
            _branchesAppService = branchesAppService;
            _modalitiesAppService = modalitiesAppService;
            _autoAssignPerformingPhysicianAppService = autoAssignPerformingPhysicianAppService;
        }

        public List<SelectTwoDto<Guid>> Physicians { get; set; }
    }
}
