/*
 * Lists the saved versions of a study's report for the versions modal. It looks the report up by
 * the DICOM study and patient identifiers taken from the query string.
 */
using Microsoft.AspNetCore.Authorization;
using Melteria.Pacs.Reporting;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Pages.Reporting.VersionsModal
{
    [Authorize]
    public class IndexModel : PacsPageModel
    {
        [BindProperty(SupportsGet = true)]
        public string DicomPatientId { get; set; }
        [BindProperty(SupportsGet = true)]
        public string DicomStudyId { get; set; }
        [BindProperty(SupportsGet = true)]
        public string StudyId { get; set; }

		private readonly IStudyReportAppService StudyReportAppService;

        public List<ReportVersionDto> ReportVersionList = new List<ReportVersionDto>();

		public IndexModel(IStudyReportAppService studyReportAppService)
        {
            StudyReportAppService = studyReportAppService;
        }

        public async Task OnGetAsync()
        {
            StudyReportDto report = await StudyReportAppService.GetStudyReportByStudyIdentifierAndPatientIdentifierAsync(DicomStudyId, DicomPatientId).ConfigureAwait(false);
            // Versions whose status is NoReport are dropped, so a report with three versions, one
            // of them NoReport, shows two.
            ReportVersionList = report.ReportVersions.Where(x => x.ReportStatus != ReportStatusEnum.NoReport).ToList();
        }
    }
}
