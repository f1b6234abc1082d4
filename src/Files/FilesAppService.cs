/*
 * Stores uploaded files on disk in a folder read from settings and keeps one StoredFile row per
 * upload, which listing and download read back. Upload writes the bytes first and adds the row
 * afterwards, under a new random name that keeps only the extension of the sent name. DownloadFile
 * finds the row and then reads the file by joining the folder with its stored name.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Settings;

namespace Melteria.Pacs.Files;

/// <summary>
/// Uploaded files, written under the folder of the setting Pacs.FilesPath (relative to the content root).
/// A record's FilePath is its stored name inside that folder.
/// </summary>
public class FilesAppService(PacsDbContext dbContext, ISettingProvider settingProvider, IWebHostEnvironment environment)
    : IFilesAppService, ITransientDependency
{
    public async Task<FileUploadDto> Upload(RemoteStreamContent content)
    {
        var folder = await GetFolderAsync().ConfigureAwait(false);
        Directory.CreateDirectory(folder);
        // For a sent name of scan.dcm the stored name is 32 hex digits followed by .dcm; with no
        // sent name there is no extension.
        var storedName = Guid.NewGuid().ToString("N") + Path.GetExtension(content.FileName);
        await using (var stream = File.Create(Path.Combine(folder, storedName)))
        {
            await content.GetStream().CopyToAsync(stream).ConfigureAwait(false);
        }

        // Path.GetFileName drops any folders sent with the name and returns null only for a null
        // name, in which case the stored name is used.
        var originalName = Path.GetFileName(content.FileName) ?? storedName;
        // CreationTime is local time, and the list sorts on it with the newest first.
        dbContext.StoredFiles.Add(new StoredFile
        {
            Id = Guid.NewGuid(),
            OriginalName = originalName,
            ContentType = content.ContentType,
            FilePath = storedName,
            CreationTime = DateTime.Now
        });
        await dbContext.SaveChangesAsync().ConfigureAwait(false);
        return new FileUploadDto { FileName = storedName, OriginalName = originalName };
    }

    public async Task<PagedResultDto<FileDto>> GetListAsync(GetFilesListDto input)
    {
        var files = dbContext.StoredFiles.AsNoTracking();
        if (!string.IsNullOrWhiteSpace(input.FilePath))
        {
            files = files.Where(x => x.FilePath == input.FilePath);
        }
        // Counted before paging, so with 30 matches, SkipCount 25 and MaxResultCount 25 the page
        // has 5 items and the total is 30.
        var totalCount = await files.CountAsync().ConfigureAwait(false);
        var page = await files.OrderByDescending(x => x.CreationTime).Skip(input.SkipCount).Take(input.MaxResultCount)
            .ToListAsync().ConfigureAwait(false);
        return new PagedResultDto<FileDto>(totalCount, page.Select(Map).ToList());
    }

    public async Task<(FileDto, byte[])> DownloadFile(Guid id)
    {
        var file = await dbContext.StoredFiles.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false)
            ?? throw new EntityNotFoundException($"There is no file with the id {id}.");
        var folder = await GetFolderAsync().ConfigureAwait(false);
        // The whole file is read into memory.
        return (Map(file), await File.ReadAllBytesAsync(Path.Combine(folder, file.FilePath)).ConfigureAwait(false));
    }

    private Task<string> GetFolderAsync() => GetFolderAsync(settingProvider, environment, "Pacs.FilesPath", "App_Data/files");

    /// <summary>The folder of a setting, relative to the content root, or the default folder when it is not set.</summary>
    internal static async Task<string> GetFolderAsync(ISettingProvider settingProvider, IWebHostEnvironment environment, string name, string defaultFolder)
    {
        var folder = await settingProvider.GetOrNullAsync(name).ConfigureAwait(false);
        // Path.Combine returns the setting unchanged when it is an absolute path; a blank or
        // missing value falls back to the default folder.
        return Path.Combine(environment.ContentRootPath, string.IsNullOrWhiteSpace(folder) ? defaultFolder : folder);
    }

    private static FileDto Map(StoredFile file) => new()
    {
        Id = file.Id,
        OriginalName = file.OriginalName,
        ContentType = file.ContentType,
        FilePath = file.FilePath,
        CreationTime = file.CreationTime
    };
}
