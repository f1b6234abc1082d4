/*
 * Part of the auto-assign page model that, on GET, loads the branch and modality group choices for
 * the page's filters from the master data lookup services.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Melteria.Masterdata.ModalityGroup;
using Melteria.Masterdata.PagedResultToSelectTwo;
using System.Collections.Generic;
using Melteria.Masterdata;

namespace Melteria.Pacs.Web.Pages.AutoAssignPerformingPhysician
{
    [Authorize()]
    public partial class IndexModel : PacsPageModel
    {
        public IReadOnlyList<SelectTwoDto<Guid>> Branches { get; set; }
        public IReadOnlyList<SelectTwoDto<Guid>> Modalities { get; set; }
        /// <summary>
        /// Resolved from the page's lazy service provider on first use.
        /// </summary>
        public IBranchAppService BranchAppService => LazyServiceProvider.LazyGetRequiredService<IBranchAppService>();
        public IModalityGroupLookupAppService ModalityGroupAppService => LazyServiceProvider.LazyGetRequiredService<IModalityGroupLookupAppService>();
        public async Task OnGetAsync()
        {
            var branches = await BranchAppService.GetBranchesSelectTwoListAsync().ConfigureAwait(false);
            // Value is read without a check; the lookups shown always return successful results.
            Branches = branches.Value;
            var modalities = await ModalityGroupAppService.GetModalityGroupsSelectTwoListAsync().ConfigureAwait(false);
            Modalities = modalities.Value;
        }
    }
}
