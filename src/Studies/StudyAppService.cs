/*
 * Serves the study list and single studies. Filter narrows the query from the list's search
 * fields, and GetListAsync counts it and pages it newest first. MapAsync turns the loaded rows
 * into DTOs, looking up branch names in one extra query. The other partial parts share the
 * database context, settings provider and HTTP client factory injected here. Reads use
 * AsNoTracking because nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AbpExt.BranchAuthority.Abstractions;
using FluentResults;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Settings;
using Volo.Abp.Users;

namespace Melteria.Pacs.Studies;

public partial class StudyAppService(
    PacsDbContext dbContext,
    ICurrentUser currentUser,
    ISettingProvider settingProvider,
    IHttpClientFactory httpClientFactory,
    ICurrentAuthorityBranch currentAuthorityBranch) : IStudyAppService, ITransientDependency
{
    public async Task<Result<StudyDto>> GetAsync(Guid id)
    {
        // Files are included because MapAsync reads them. MapAsync returns one DTO per input row,
        // so index 0 is this study.
        var study = await dbContext.Studies.AsNoTracking().Include(x => x.Files).FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        if (study == null)
        {
            return Result.Fail($"There is no study with the id {id}.");
        }
        return (await MapAsync([study]).ConfigureAwait(false))[0];
    }

    public async Task<PagedResultDto<StudyDto>> GetListAsync(GetStudyListQuery query)
    {
        var studies = Filter(dbContext.Studies.AsNoTracking(), query);
        // The total is counted over the filtered query before paging, so it covers all matches:
        // 230 matches with skip 200 and take 50 give 30 items and a total of 230.
        var totalCount = await studies.CountAsync().ConfigureAwait(false);
        // Files are loaded only for the studies on the current page.
        var page = await studies.OrderByDescending(x => x.StudyDate).Skip(query.SkipCount).Take(query.MaxResultCount)
            .Include(x => x.Files).ToListAsync().ConfigureAwait(false);
        return new PagedResultDto<StudyDto>(totalCount, await MapAsync(page).ConfigureAwait(false));
    }

    public async Task<List<string>> GetModalityListAsync()
    {
        // Lists the distinct modalities across all studies, unfiltered and sorted by value.
        return await dbContext.Studies.Select(x => x.Modality).Distinct().OrderBy(x => x).ToListAsync().ConfigureAwait(false);
    }

    public Task<Guid> GetUserDefaultBranch()
    {
        return Task.FromResult(currentAuthorityBranch.Id.Value);
    }

    /// <summary>Each filter that is set narrows the list; the date range applies unless IgnoreDateFilter is set.</summary>
    private IQueryable<Study> Filter(IQueryable<Study> studies, GetStudyListQuery query)
    {
        // Dates compare by calendar day. From starts at midnight of its date and is inclusive. To
        // is moved to the next midnight and is exclusive, so a To at 15:00 on some day still keeps
        // studies up to the end of that day.
        if (!query.IgnoreDateFilter && query.StudyDateFrom.HasValue)
        {
            studies = studies.Where(x => x.StudyDate >= query.StudyDateFrom.Value.Date);
        }
        if (!query.IgnoreDateFilter && query.StudyDateTo.HasValue)
        {
            var end = query.StudyDateTo.Value.Date.AddDays(1);
            studies = studies.Where(x => x.StudyDate < end);
        }
        if (!string.IsNullOrWhiteSpace(query.PatientName))
        {
            // Patient name, referring physician, description and insurance use LIKE with wildcards
            // on both sides after trimming, so any substring matches. Case sensitivity follows the
            // database collation.
            studies = studies.Where(x => EF.Functions.Like(x.PatientName, "%" + query.PatientName.Trim() + "%"));
        }
        if (!string.IsNullOrWhiteSpace(query.PatinetId))
        {
            // PatinetId accepts a comma-separated list: " 12, ,34 " becomes ["12", "34"], and each
            // entry must match a patient id exactly.
            var patientIds = query.PatinetId.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            studies = studies.Where(x => patientIds.Contains(x.PatientId));
        }
        if (!string.IsNullOrWhiteSpace(query.AccessionNumber))
        {
            // Accession number and DICOM study id must match exactly; only the study id is
            // trimmed.
            studies = studies.Where(x => x.AccessionNumber == query.AccessionNumber);
        }
        if (query.PatientRecordId.HasValue)
        {
            studies = studies.Where(x => x.PatientRecordId == query.PatientRecordId);
        }
        if (query.BranchIds?.Count > 0)
        {
            // Studies with no branch never match a branch filter.
            studies = studies.Where(x => x.BranchId.HasValue && query.BranchIds.Contains(x.BranchId.Value));
        }
        if (query.Modalities?.Count > 0)
        {
            studies = studies.Where(x => query.Modalities.Contains(x.Modality));
        }
        if (query.Statuses?.Count > 0)
        {
            studies = studies.Where(x => query.Statuses.Contains(x.Status));
        }
        if (!string.IsNullOrWhiteSpace(query.StudyId))
        {
            studies = studies.Where(x => x.DicomStudyId == query.StudyId.Trim());
        }
        if (!string.IsNullOrWhiteSpace(query.ReferringPhysician))
        {
            studies = studies.Where(x => EF.Functions.Like(x.ReferringPhysician, "%" + query.ReferringPhysician.Trim() + "%"));
        }
        if (!string.IsNullOrWhiteSpace(query.StudyDescription))
        {
            studies = studies.Where(x => EF.Functions.Like(x.StudyDescription, "%" + query.StudyDescription.Trim() + "%"));
        }
        if (!string.IsNullOrWhiteSpace(query.InsuranceCompanyName))
        {
            studies = studies.Where(x => EF.Functions.Like(x.InsuranceCompanyName, "%" + query.InsuranceCompanyName.Trim() + "%"));
        }
        if (query.ReportVerifierId.HasValue)
        {
            studies = studies.Where(x => x.ReportVerifierId == query.ReportVerifierId);
        }
        if (query.ReportReVerifierId.HasValue)
        {
            studies = studies.Where(x => x.ReportReVerifierId == query.ReportReVerifierId);
        }
        if (query.ReportReporterId.HasValue)
        {
            studies = studies.Where(x => x.ReportReporterId == query.ReportReporterId);
        }
        if (query.DiagnosisIds?.Count > 0)
        {
            // A study matches when it has any one of the listed diagnoses, not all of them.
            studies = studies.Where(x => x.Diagnoses.Any(d => query.DiagnosisIds.Contains(d.DiagnosisId)));
        }
        if (query.AssignedToMe)
        {
            var userId = currentUser.Id;
            // A study matches when the current user fills any of the three assignment slots.
            studies = studies.Where(x => x.FirstAssignedId == userId || x.SecondAssignedId == userId || x.ThirdAssignedId == userId);
        }
        // ZeroImages and Suspended can only narrow the list. When false, they leave it unfiltered
        // rather than selecting the opposite.
        if (query.ZeroImages)
        {
            studies = studies.Where(x => x.NumberOfImages == 0);
        }
        if (query.Suspended)
        {
            studies = studies.Where(x => x.Suspended);
        }
        return studies;
    }

    private async Task<List<StudyDto>> MapAsync(List<Study> studies)
    {
        // Branch names come from a single query for the distinct branch ids in this batch. A study
        // with no branch, or with a branch id that has no row, gets a null BranchName.
        var branchIds = studies.Where(x => x.BranchId.HasValue).Select(x => x.BranchId!.Value).Distinct().ToList();
        var branchNames = await dbContext.Branches.Where(x => branchIds.Contains(x.Id)).ToDictionaryAsync(x => x.Id, x => x.Name).ConfigureAwait(false);
        // SuspendedData is always built, even for studies that are not suspended, and a null
        // comment becomes an empty string.
        return studies.Select(x => new StudyDto
        {
            Id = x.Id,
            DicomStudyId = x.DicomStudyId,
            DicomPatientId = x.DicomPatientId,
            PatientId = x.PatientId,
            PatientRecordId = x.PatientRecordId,
            PatientName = x.PatientName,
            PatientEmail = x.PatientEmail,
            PatientMobile = x.PatientMobile,
            AccessionNumber = x.AccessionNumber,
            StudyDate = x.StudyDate,
            Modality = x.Modality,
            BranchId = x.BranchId,
            BranchName = x.BranchId.HasValue ? branchNames.GetValueOrDefault(x.BranchId.Value) : null,
            Status = x.Status,
            Priority = x.Priority,
            Laterality = x.Laterality,
            StudyDescription = x.StudyDescription,
            ReferringPhysician = x.ReferringPhysician,
            InsuranceCompanyName = x.InsuranceCompanyName,
            NumberOfImages = x.NumberOfImages,
            StudyNote = x.StudyNote,
            Suspended = x.Suspended,
            SuspendedData = new SuspendedDataDto(x.MissingScanImages, x.MissingOldScans, x.MissingPatientHistoryOrReport, x.SuspendComment ?? string.Empty),
            FirstAssignedId = x.FirstAssignedId,
            SecondAssignedId = x.SecondAssignedId,
            ThirdAssignedId = x.ThirdAssignedId,
            ReportReporterId = x.ReportReporterId,
            ReportVerifierId = x.ReportVerifierId,
            ReportReVerifierId = x.ReportReVerifierId,
            AIResult = x.AIResult,
            AIResultData = x.AIResultData,
            AICriticalityReport = x.AICriticalityReport,
            StudyFiles = x.Files.Select(f => new StudyFileDto { Id = f.Id, FileName = f.FileName, FilePath = f.FilePath }).ToList()
        }).ToList();
    }
}
