/*
 * Declares the service contract for uploaded files and its data shapes. Upload stores a stream and
 * reports both its stored and original names, GetListAsync pages the records, optionally matching
 * one stored name, and DownloadFile returns a record together with its bytes.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;

namespace Melteria.Pacs.Application.Contracts;

public interface IFilesAppService
{
    /// <summary>Stores the content and returns the stored name.</summary>
    Task<FileUploadDto> Upload(RemoteStreamContent content);

    Task<PagedResultDto<FileDto>> GetListAsync(GetFilesListDto input);

    Task<(FileDto, byte[])> DownloadFile(Guid id);
}

public class FileUploadDto
{
    public string FileName { get; set; }
    public string OriginalName { get; set; }
}

public class FileDto
{
    public Guid Id { get; set; }
    public string OriginalName { get; set; }
    public string ContentType { get; set; }
    public string FilePath { get; set; }
    public DateTime CreationTime { get; set; }
}

public class GetFilesListDto : PagedAndSortedResultRequestDto
{
    /// <summary>
    /// A null or blank value lists all files.
    /// </summary>
    public string? FilePath { get; set; }
}
