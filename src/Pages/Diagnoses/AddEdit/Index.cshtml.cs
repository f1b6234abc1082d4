/*
 * Backs one form for both creating and editing a diagnosis. A GET with an id loads the stored
 * title and details into the bound DTO, and a GET without one starts a blank DTO. The POST sends
 * the DTO to the service as a create or an update, depending on the id. A failed service result,
 * whether on load, create or update, is raised as EntityNotFoundException with the first error
 * message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;

namespace Melteria.Pacs.Web.Pages.Diagnoses.AddEdit
{
    [Authorize()]
    public class IndexModel : PacsPageModel
    {
        /// <summary>
        /// Bound on GET as well, so the id from the request travels with the form as a hidden field
        /// and decides the mode on POST.
        /// </summary>
        [BindProperty(SupportsGet = true)]
        [HiddenInput]
        public Guid Id { get; set; }

        [BindProperty]
        public UpdateDiagnosisDto Diagnosis { get; set; }

        private IDiagnosisAppService DiagnosisAppService { get; }

        public IndexModel(IDiagnosisAppService diagnosisAppService)
        {
            DiagnosisAppService = diagnosisAppService;
        }

        public async Task OnGetAsync()
        {
            if (Id != default)
            {
                var result = await DiagnosisAppService.GetAsync(Id).ConfigureAwait(false);
                if (result.IsFailed)
                {
                    throw new EntityNotFoundException(result.Errors[0].Message);
                }
                var diagnosis = result.Value;
                Diagnosis = new UpdateDiagnosisDto
                {
                    Id = this.Id,
                    Title = diagnosis!.Title,
                    Details = diagnosis!.Details,
                };
            }
            else
            {
                Diagnosis = new UpdateDiagnosisDto
                {
                    Id = this.Id
                };
            }
        }

        /// <summary>A missing title shows the form again; an empty id creates, otherwise updates.</summary>
        public async Task<IActionResult> OnPostAsync()
        {
            if (!ModelState.IsValid)
            {
                return Page();
            }
            // Copies the bound page id over the DTO's id, so the update target is the posted Id,
            // whatever the form sent as Diagnosis.Id.
            Diagnosis.Id = Id;
            var result = Id == Guid.Empty
                ? await DiagnosisAppService.CreateAsync(Diagnosis).ConfigureAwait(false)
                : await DiagnosisAppService.UpdateAsync(Diagnosis).ConfigureAwait(false);
            if (result.IsFailed)
            {
                throw new EntityNotFoundException(result.Errors[0].Message);
            }
            return RedirectToPage("/Diagnoses/Index");
        }
    }
}
