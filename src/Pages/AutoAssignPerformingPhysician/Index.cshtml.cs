/*
 * Serves the auto-assign performing-physician rules table as JSON and deletes single rules. The
 * list handler passes the optional branch, modality group and day filters to the app service. The
 * delete handler checks the delete permission first, then asks the service to remove the rule. A
 * failed delete result is turned into a not-found exception.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Melteria.Pacs.Localization;
using Melteria.Pacs.Permissions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;
using Volo.Abp.Domain.Entities;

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

        /// <summary>The rules for the table, narrowed by the form's branch, modality group and day.</summary>
        public async Task<JsonResult> OnGetListAsync(Guid? branchId, Guid? modalityId, DayOfWeek? dayOfWeek)
        {
            // A null filter is passed on unchanged, and the service decides how it narrows the
            // list.
            var result = await _autoAssignPerformingPhysicianAppService.GetListAsync(branchId, modalityId, dayOfWeek).ConfigureAwait(false);
            return new JsonResult(result.Value);
        }

        public async Task<IActionResult> OnPostDeleteAsync(Guid id)
        {
            // This check runs before the service call, so a caller without the permission gets 403
            // and nothing is deleted.
            if (!await AuthorizationService.IsGrantedAsync(PacsPermissions.AutoAssignPerformingPhysician.Delete).ConfigureAwait(false))
            {
                return StatusCode(StatusCodes.Status403Forbidden);
            }
            var result = await _autoAssignPerformingPhysicianAppService.DeleteAsync(id).ConfigureAwait(false);
            if (result.IsFailed)
            {
                // Only the first error's message is carried into the exception.
                throw new EntityNotFoundException(result.Errors[0].Message);
            }
            // The client gets back the id it sent, which tells it which row was removed.
            return new JsonResult(id);
        }
    }
}
