/*
 * Reads one study's report and its version history, found by DICOM study and patient ids, and maps
 * it to a DTO without tracking.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;

namespace Melteria.Pacs.Reporting;

public class StudyReportAppService(PacsDbContext dbContext) : IStudyReportAppService, ITransientDependency
{
    /// <summary>The study's stored report with its versions; a study with no report gives one with no versions.</summary>
    public async Task<StudyReportDto> GetStudyReportByStudyIdentifierAndPatientIdentifierAsync(string dicomStudyId, string dicomPatientId)
    {
        // Include loads the versions in the same query. If several reports share the same pair of
        // ids, the first one the database returns is used.
        var report = await dbContext.StudyReports.AsNoTracking().Include(x => x.Versions)
            .FirstOrDefaultAsync(x => x.DicomStudyId == dicomStudyId && x.DicomPatientId == dicomPatientId).ConfigureAwait(false);
        // With no match, Id is Guid.Empty and ReportVersions is an empty list, never null.
        // Versions are sorted by VersionNumber, so 3, 1, 2 become 1, 2, 3.
        return new StudyReportDto
        {
            Id = report?.Id ?? Guid.Empty,
            DicomStudyId = dicomStudyId,
            DicomPatientId = dicomPatientId,
            ReportVersions = (report?.Versions ?? []).OrderBy(x => x.VersionNumber).Select(x => new ReportVersionDto
            {
                VersionNumber = x.VersionNumber,
                ReportStatus = x.ReportStatus,
                CreationTime = x.CreationTime,
                AuthorName = x.AuthorName
            }).ToList()
        };
    }
}
