using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Pages.Diagnoses.AddEdit
{
    [Authorize()]
    public class IndexModel : PacsPageModel
    {
        [BindProperty(SupportsGet = true)]
        [HiddenInput]
        public Guid Id { get; set; }

        [BindProperty]
        public UpdateDiagnosisDto Diagnosis { get; set; }

        private IDiagnosisAppService DiagnosisAppService { get; }

        public IndexModel(IDiagnosisAppService findingAppService)
        {
            DiagnosisAppService = findingAppService;
        }

        public async Task OnGetAsync()
        {
            if (Id != default)
            {
                var result = await DiagnosisAppService.GetAsync(Id).ConfigureAwait(false);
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
    }
}
