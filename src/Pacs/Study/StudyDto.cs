/*
 * Holds the study data shapes shared by the study services and pages: the status, priority,
 * laterality and AI result enums, the study and file DTOs, and GetStudyListQuery, the worklist
 * filter that StudyListFilter.ToQuery builds from form fields.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Application.Dtos;

namespace Melteria.Pacs.Pacs.Study;

/// <summary>
/// Each enum's first member is its default value, so a new Study starts as New, with Normal
/// priority and Laterality None.
/// </summary>
public enum StudyStatus
{
    New,
    Assigned,
    Reported,
    Verified,
    Delivered
}

public enum PriorityStatus
{
    Normal,
    High,
    Urgent
}

public enum LateralityEnum
{
    None,
    Left,
    Right,
    Bilateral
}

public enum AiResultEnum
{
    Normal,
    Abnormal,
    Critical
}

/// <summary>
/// Mirrors the Study entity's three Missing flags and SuspendComment.
/// </summary>
public record SuspendedDataDto(bool MissingScanImages, bool MissingOldScans, bool MissingPatientHistoryOrReport, string Comment);

public class StudyFileDto
{
    public Guid Id { get; set; }
    public string FileName { get; set; }
    public string FilePath { get; set; }
    public DateTime? UploadedAt { get; set; }
}

public class StudyDto
{
    public Guid Id { get; set; }
    /// <summary>The study's id in the PACS engine.</summary>
    public string DicomStudyId { get; set; }
    public string DicomPatientId { get; set; }
    public string PatientId { get; set; }
    /// <summary>The local patient record that all of one patient's studies share.</summary>
    public Guid PatientRecordId { get; set; }
    public string PatientName { get; set; }
    public string? PatientEmail { get; set; }
    public string? PatientMobile { get; set; }
    public string? AccessionNumber { get; set; }
    public DateTime StudyDate { get; set; }
    public string Modality { get; set; }
    public Guid? BranchId { get; set; }
    public string? BranchName { get; set; }
    public StudyStatus Status { get; set; }
    public PriorityStatus Priority { get; set; }
    public LateralityEnum Laterality { get; set; }
    public string? StudyDescription { get; set; }
    public string? ReferringPhysician { get; set; }
    public string? InsuranceCompanyName { get; set; }
    public int NumberOfImages { get; set; }
    public string? StudyNote { get; set; }
    public bool Suspended { get; set; }
    public SuspendedDataDto? SuspendedData { get; set; }
    public Guid? FirstAssignedId { get; set; }
    public Guid? SecondAssignedId { get; set; }
    public Guid? ThirdAssignedId { get; set; }
    public Guid? ReportReporterId { get; set; }
    public Guid? ReportVerifierId { get; set; }
    public Guid? ReportReVerifierId { get; set; }
    public AiResultEnum? AIResult { get; set; }
    public string? AIResultData { get; set; }
    public string? AICriticalityReport { get; set; }
    /// <summary>
    /// Starts empty, so a DTO has no null file list unless one is assigned.
    /// </summary>
    public List<StudyFileDto> StudyFiles { get; set; } = new();
}

/// <summary>The worklist's filters; the HIS entry sets PatinetId or AccessionNumber alone.</summary>
public class GetStudyListQuery : PagedAndSortedResultRequestDto
{
    /// <summary>
    /// Besides these, the base class adds SkipCount, MaxResultCount and Sorting.
    /// </summary>
    public DateTime? StudyDateFrom { get; set; }
    public DateTime? StudyDateTo { get; set; }
    public bool IgnoreDateFilter { get; set; }
    public string? PatientName { get; set; }
    /// <summary>One or more patient ids separated by ','.</summary>
    public string? PatinetId { get; set; }
    public string? AccessionNumber { get; set; }
    public Guid? PatientRecordId { get; set; }
    /// <summary>
    /// ToQuery passes the form's lists here, and they are empty rather than null when nothing is
    /// chosen.
    /// </summary>
    public List<Guid>? BranchIds { get; set; }
    public List<string>? Modalities { get; set; }
    public List<StudyStatus>? Statuses { get; set; }
    public string? StudyId { get; set; }
    public string? ReferringPhysician { get; set; }
    public string? StudyDescription { get; set; }
    public string? InsuranceCompanyName { get; set; }
    /// <summary>
    /// ToQuery leaves these null when the form text is not a Guid, as with "null".
    /// </summary>
    public Guid? ReportVerifierId { get; set; }
    public Guid? ReportReVerifierId { get; set; }
    public Guid? ReportReporterId { get; set; }
    public List<Guid>? DiagnosisIds { get; set; }
    /// <summary>
    /// Set from the form's RestrictedToOwnStudiesOnly by ToQuery.
    /// </summary>
    public bool AssignedToMe { get; set; }
    /// <summary>
    /// Set from the form's IncludeWorkList by ToQuery.
    /// </summary>
    public bool ZeroImages { get; set; }
    public bool Suspended { get; set; }
}
