/*
 * Defines the EF Core entity classes of the PACS database: master data lookups, studies with their
 * files and diagnosis links, uploaded files, report versions, study arrival subscriptions and
 * auto-assign rules. Entities mostly refer to each other by bare Guid ids, such as a study's
 * BranchId or reader ids, with no navigation properties, so joins are written in queries. The only
 * collections are Study.Files, Study.Diagnoses and StudyReport.Versions, and they start empty so
 * new instances never hold null lists. A class with an Id property gets it as key by convention;
 * StudyDiagnosis has none and gets a composite key in PacsDbContext.
 */
using System;
using System.Collections.Generic;
using Melteria.Pacs.Pacs.Study;
using Melteria.Pacs.Reporting;

namespace Melteria.Pacs.EntityFrameworkCore;

// Master data (branches, local users, modality groups) is kept by another program; rows come in by SQL.
public class Branch
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}

public class LocalUser
{
    public Guid Id { get; set; }
    public string UserName { get; set; }
    public string Name { get; set; }
}

public class ModalityGroup
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}

public class Diagnosis
{
    public Guid Id { get; set; }
    public string Title { get; set; }
    public string? Details { get; set; }
}

public class Study
{
    public Guid Id { get; set; }
    public string DicomStudyId { get; set; }
    public string? DicomPatientId { get; set; }
    public string PatientId { get; set; }
    public Guid PatientRecordId { get; set; }
    public string PatientName { get; set; }
    public string? PatientEmail { get; set; }
    public string? PatientMobile { get; set; }
    public string? AccessionNumber { get; set; }
    public DateTime StudyDate { get; set; }
    public string Modality { get; set; }
    public Guid? BranchId { get; set; }
    public StudyStatus Status { get; set; }
    public PriorityStatus Priority { get; set; }
    public LateralityEnum Laterality { get; set; }
    public string? StudyDescription { get; set; }
    public string? ReferringPhysician { get; set; }
    public string? InsuranceCompanyName { get; set; }
    public int NumberOfImages { get; set; }
    public string? StudyNote { get; set; }
    /// <summary>
    /// Suspended and the three Missing flags, together with SuspendComment, hold the same data as
    /// SuspendedDataDto.
    /// </summary>
    public bool Suspended { get; set; }
    public bool MissingScanImages { get; set; }
    public bool MissingOldScans { get; set; }
    public bool MissingPatientHistoryOrReport { get; set; }
    public string? SuspendComment { get; set; }
    /// <summary>
    /// Up to three assigned readers, the same slots an AutoAssignPerformingPhysician rule holds.
    /// </summary>
    public Guid? FirstAssignedId { get; set; }
    public Guid? SecondAssignedId { get; set; }
    public Guid? ThirdAssignedId { get; set; }
    public Guid? ReportReporterId { get; set; }
    public Guid? ReportVerifierId { get; set; }
    public Guid? ReportReVerifierId { get; set; }
    public AiResultEnum? AIResult { get; set; }
    public string? AIResultData { get; set; }
    public string? AICriticalityReport { get; set; }
    public List<StudyFile> Files { get; set; } = new();
    public List<StudyDiagnosis> Diagnoses { get; set; } = new();
}

public class StudyFile
{
    public Guid Id { get; set; }
    /// <summary>
    /// Matches Study.Id; together with the Study.Files list, EF Core's conventions take it as the
    /// foreign key.
    /// </summary>
    public Guid StudyId { get; set; }
    public string FileName { get; set; }
    public string FilePath { get; set; }
}

public class StudyDiagnosis
{
    public Guid StudyId { get; set; }
    public Guid DiagnosisId { get; set; }
}

/// <summary>An uploaded file, stored under the files folder of the settings.</summary>
public class StoredFile
{
    public Guid Id { get; set; }
    public string OriginalName { get; set; }
    public string ContentType { get; set; }
    /// <summary>
    /// The stored name inside the files folder, not a full path; FilesAppService combines it with
    /// the folder.
    /// </summary>
    public string FilePath { get; set; }
    public DateTime CreationTime { get; set; }
}

public class StudyReport
{
    public Guid Id { get; set; }
    public string DicomStudyId { get; set; }
    public string DicomPatientId { get; set; }
    public List<ReportVersion> Versions { get; set; } = new();
}

public class ReportVersion
{
    public Guid Id { get; set; }
    /// <summary>
    /// Foreign key of StudyReport.Versions, configured in PacsDbContext.
    /// </summary>
    public Guid StudyReportId { get; set; }
    public int VersionNumber { get; set; }
    public ReportStatusEnum ReportStatus { get; set; }
    public DateTime CreationTime { get; set; }
    public string? AuthorName { get; set; }
}

public class StudyArrivalSubscription
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public List<Guid> BranchIds { get; set; } = new();
    public List<string> Modalities { get; set; } = new();
}

public class AutoAssignPerformingPhysician
{
    public Guid Id { get; set; }
    /// <summary>
    /// Branch and modality group are required and the readers are optional, so a rule may name
    /// fewer than three.
    /// </summary>
    public Guid BranchId { get; set; }
    public Guid ModalityGroupId { get; set; }
    public DayOfWeek DayOfWeek { get; set; }
    public Guid? FirstAssignedId { get; set; }
    public Guid? SecondAssignedId { get; set; }
    public Guid? ThirdAssignedId { get; set; }
}
