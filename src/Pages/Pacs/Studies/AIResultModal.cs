/*
 * Loads one study by id for an authorized user and copies its AI result, AI result data,
 * criticality report, patient name and patient id onto the page for the modal view. The two Show
 * flags arrive with StudyId from the query string on GET.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Melteria.Pacs.Pacs.Study;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies
{

    [Authorize("Pacs.study.ShowAIColumns")]
    public class AIResultModal : PacsPageModel
    {
        [BindProperty(SupportsGet = true)]
        public Guid StudyId { get; set; }

        [BindProperty(SupportsGet = true)]
        public bool ShowResultData { get; set; }

        [BindProperty(SupportsGet = true)]
        public bool ShowCriticalityReport { get; set; }

        public AiResultEnum? AIResult { get; set; }
        public string AIResultData { get; set; }
        public string AICriticalityReport { get; set; }
        public string PatientName { get; set; }
        public string PatientId { get; set; }

        private IStudyAppService StudyAppService;

        public AIResultModal(IStudyAppService studyAppService)
        {
            StudyAppService = studyAppService;
        }

        public async Task OnGetAsync()
        {
            var result = await StudyAppService.GetAsync(StudyId).ConfigureAwait(false);

            // A failed lookup shows only the first error's message to the user as a user-friendly
            // exception; the remaining errors are dropped.
            if (result.IsFailed)
            {
                throw new UserFriendlyException(result.Errors.First().Message);
            }

            AIResult = result.Value.AIResult;
            AIResultData = result.Value.AIResultData;
            AICriticalityReport = result.Value.AICriticalityReport;
            // Null patient fields become empty strings, so the view can render them without null
            // checks.
            PatientName = result.Value.PatientName ?? string.Empty;
            PatientId = result.Value.PatientId ?? string.Empty;
        }
    }
}
