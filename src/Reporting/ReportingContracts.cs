using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Content;

namespace Melteria.Pacs.Reporting;

public enum ReportStatusEnum
{
    NoReport,
    Draft,
    Reported,
    Verified,
    ReVerified
}

public class ReportVersionDto
{
    public int VersionNumber { get; set; }
    public ReportStatusEnum ReportStatus { get; set; }
    public DateTime CreationTime { get; set; }
    public string? AuthorName { get; set; }
}

public class StudyReportDto
{
    public Guid Id { get; set; }
    public string DicomStudyId { get; set; }
    public string DicomPatientId { get; set; }
    public List<ReportVersionDto> ReportVersions { get; set; } = new();
}

public interface IStudyReportAppService
{
    Task<StudyReportDto> GetStudyReportByStudyIdentifierAndPatientIdentifierAsync(string dicomStudyId, string dicomPatientId);
}

public interface ITemplatesAppService
{
    Task<string> GetTenantTemplatesBasePathAsync();

    Task<string> GetUserTemplatesBasePathAsync();

    Task UploadTenantTemplatesAsync(string folderName, List<RemoteStreamContent> files);

    Task UploadUserTemplateAsync(string folderName, List<RemoteStreamContent> files);
}

/// <param name="Id">The report's file id.</param>
/// <param name="WopiAction">The WOPI client's action, such as edit or view.</param>
public record WopiWebGetFileDto(string Id, string WopiAction);

public class WopiWebFileDto
{
    /// <summary>The editor's address for the file, ending in its WOPISrc query parameter.</summary>
    public string Urlsrc { get; set; }

    public Uri? Favicon { get; set; }
}

public interface IWopiWebAppService
{
    /// <summary>The editor address of the file for the action, or null when the WOPI client lacks the action.</summary>
    Task<WopiWebFileDto?> GetReportAsync(WopiWebGetFileDto input);
}
