/*
 * Backs the add/edit page for an auto-assign performing physician rule. A GET fills three lookup
 * lists for the form. When a non-empty Id arrives, the GET also loads the existing rule into an
 * update DTO; otherwise it starts a blank DTO. The POST sends that DTO to the app service,
 * creating the rule when Id is empty and updating it otherwise, and answers with JSON. App
 * services are resolved lazily, only when a handler first uses them.
 */
using Melteria.Masterdata.ModalityGroup;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Melteria.Pacs.AutoAssignPerformingPhysicians;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Domain.Entities;

namespace Melteria.Pacs.Web.Pages.AutoAssignPerformingPhysician.AddEdit
{
    [Authorize]
    public class IndexModel : PacsPageModel
    {
        /// <summary>
        /// Bound from the query on GET and from the form on POST; Guid.Empty marks a new rule and
        /// drives the create-or-update choice in both handlers.
        /// </summary>
        [HiddenInput]
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }

        /// <summary>
        /// Fills the form on GET and receives the posted values on POST; the same update DTO type
        /// is also used for creating.
        /// </summary>
        [BindProperty]
        public UpdateAutoAssignPerformingPhysicianDto AutoAssignPerformingPhysician { get; set; }
        /// <summary>
        /// Option lists for the branch, modality group and user pickers, filled only by OnGetAsync.
        /// </summary>
        public IReadOnlyList<SelectTwoDto<Guid>> Branches { get; set; }
        public IReadOnlyList<SelectTwoDto<Guid>> Modalities { get; set; }
        public IReadOnlyList<SelectTwoDto<Guid>> LocalUsers { get; set; }


        public IAutoAssignPerformingPhysicianAppService AutoAssignPerformingPhysicianAppService => LazyServiceProvider.LazyGetRequiredService<IAutoAssignPerformingPhysicianAppService>();
        public IBranchAppService BranchAppService => LazyServiceProvider.LazyGetRequiredService<IBranchAppService>();
        public IModalityGroupLookupAppService ModalityGroupAppService => LazyServiceProvider.LazyGetRequiredService<IModalityGroupLookupAppService>();
        public ILocalUserLookupAppService LocalUserLookupAppService => LazyServiceProvider.LazyGetRequiredService<ILocalUserLookupAppService>();

        public async Task OnGetAsync()
        {
            Branches = (await BranchAppService.GetBranchesSelectTwoListAsync()).Value;
            Modalities = (await ModalityGroupAppService.GetModalityGroupsSelectTwoListAsync()).Value;
            LocalUsers = (await LocalUserLookupAppService.GetLocalUsersSelectTwoListAsync()).Value;

            // Names are copied beside their ids, so the form carries the labels of the current
            // selections.
            if (Id != Guid.Empty)
            {
                var autoAssignPerformingPhysician = (await AutoAssignPerformingPhysicianAppService.GetAsync(Id)).Value;
                AutoAssignPerformingPhysician = new UpdateAutoAssignPerformingPhysicianDto
                {
                    Id = Id,
                    BranchId = autoAssignPerformingPhysician.BranchId,
                    BranchName = autoAssignPerformingPhysician.BranchName,
                    ModalityGroupId = autoAssignPerformingPhysician.ModalityGroupId,
                    ModalityGroupName = autoAssignPerformingPhysician.ModalityGroupName,
                    DayOfWeek = autoAssignPerformingPhysician.DayOfWeek,
                    FirstAssignedId = autoAssignPerformingPhysician.FirstAssignedId,
                    FirstAssignedName = autoAssignPerformingPhysician.FirstAssignedName,
                    SecondAssignedId = autoAssignPerformingPhysician.SecondAssignedId,
                    SecondAssignedName = autoAssignPerformingPhysician.SecondAssignedName,
                    ThirdAssignedId = autoAssignPerformingPhysician.ThirdAssignedId,
                    ThirdAssignedName = autoAssignPerformingPhysician.ThirdAssignedName
                };
            }
            else
            {
                AutoAssignPerformingPhysician = new UpdateAutoAssignPerformingPhysicianDto { Id = Id };
            }
        }

        /// <summary>
        /// Creates a rule for an empty id and updates the rule otherwise; a missing branch or modality
        /// group is refused.
        /// </summary>
        public async Task<IActionResult> OnPostAsync()
        {
            if (!ModelState.IsValid)
            {
                throw new BusinessException(message: "Choose a branch and a modality group.");
            }
            // The bound Id overwrites any Id inside the posted DTO, so the route or hidden field
            // decides which rule is changed.
            AutoAssignPerformingPhysician.Id = Id;
            var result = Id == Guid.Empty
                ? await AutoAssignPerformingPhysicianAppService.CreateAsync(AutoAssignPerformingPhysician).ConfigureAwait(false)
                : await AutoAssignPerformingPhysicianAppService.UpdateAsync(AutoAssignPerformingPhysician).ConfigureAwait(false);
            // A failure from either create or update surfaces as EntityNotFoundException carrying
            // only the first error message.
            if (result.IsFailed)
            {
                throw new EntityNotFoundException(result.Errors[0].Message);
            }
            // On success the saved value is returned as JSON instead of a page, so the caller
            // reads the result itself.
            return new JsonResult(result.Value);
        }
    }
}
