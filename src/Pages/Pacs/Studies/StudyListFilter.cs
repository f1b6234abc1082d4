/*
 * Binds the study list form fields and turns them into a GetStudyListQuery in ToQuery, parsing the
 * date range and reader ids from text and renaming the two flag fields.
 */
using System.Globalization;
using Melteria.Pacs.Pacs.Study;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

/// <summary>The filter fields of a study list form (the worklist's or the patient portal's), by their names there.</summary>
public class StudyListFilter
{
    /// <summary>"yyyy-MM-dd - yyyy-MM-dd", or one day.</summary>
    public string? StudyDateRange { get; set; }
    public bool IgnoreDateFilter { get; set; }
    public string? PatientName { get; set; }
    public string? PatinetId { get; set; }
    public List<Guid> BranchId { get; set; } = new();
    public List<string> Modality { get; set; } = new();
    public List<StudyStatus> StudyStatus { get; set; } = new();
    public string? StudyId { get; set; }
    public string? ReferringPhysician { get; set; }
    public string? StudyDescription { get; set; }
    public string? InsuranceCompanyName { get; set; }
    /// <summary>A user id, or "null" for none.</summary>
    public string? ReportVerifier { get; set; }
    public string? ReportReVerifier { get; set; }
    public string? ReportReporter { get; set; }
    public List<Guid> DiagnosisIds { get; set; } = new();
    public bool RestrictedToOwnStudiesOnly { get; set; }
    public bool IncludeWorkList { get; set; }
    public bool Suspended { get; set; }
    public int SkipCount { get; set; }
    /// <summary>
    /// A page holds 25 studies unless the form sends another size.
    /// </summary>
    public int MaxResultCount { get; set; } = 25;

    public GetStudyListQuery ToQuery()
    {
        // Splits into at most two parts on " - ", trimmed and with empty parts dropped. A range
        // gives two dates, a single day gives one that serves as both From and To, and empty text
        // gives none, so both stay null.
        var dates = (StudyDateRange ?? "").Split(" - ", 2, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        // A reader id that is not a Guid, such as empty text or "null", leaves its filter null,
        // and the form's lists are handed over as the same instances rather than copies.
        return new GetStudyListQuery
        {
            StudyDateFrom = dates.Length > 0 ? Date(dates[0]) : null,
            StudyDateTo = dates.Length > 0 ? Date(dates[^1]) : null,
            IgnoreDateFilter = IgnoreDateFilter,
            PatientName = PatientName,
            PatinetId = PatinetId,
            BranchIds = BranchId,
            Modalities = Modality,
            Statuses = StudyStatus,
            StudyId = StudyId,
            ReferringPhysician = ReferringPhysician,
            StudyDescription = StudyDescription,
            InsuranceCompanyName = InsuranceCompanyName,
            ReportVerifierId = Guid.TryParse(ReportVerifier, out var verifier) ? verifier : null,
            ReportReVerifierId = Guid.TryParse(ReportReVerifier, out var reVerifier) ? reVerifier : null,
            ReportReporterId = Guid.TryParse(ReportReporter, out var reporter) ? reporter : null,
            DiagnosisIds = DiagnosisIds,
            AssignedToMe = RestrictedToOwnStudiesOnly,
            ZeroImages = IncludeWorkList,
            Suspended = Suspended,
            SkipCount = SkipCount,
            MaxResultCount = MaxResultCount
        };
    }

    /// <summary>
    /// An unparseable date gives null, and a date without a time parses as midnight.
    /// </summary>
    private static DateTime? Date(string text) =>
        DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
}
