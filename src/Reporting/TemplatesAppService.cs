using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Melteria.Pacs.Files;
using Microsoft.AspNetCore.Hosting;
using Volo.Abp.Content;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Settings;
using Volo.Abp.Users;

namespace Melteria.Pacs.Reporting;

/// <summary>
/// Report templates on disk: the tenant's folder (host without a tenant) under the setting Pacs.TemplatesPath,
/// and each user's folder (the user id) under the tenant's.
/// </summary>
public class TemplatesAppService(
    ISettingProvider settingProvider,
    IWebHostEnvironment environment,
    ICurrentTenant currentTenant,
    ICurrentUser currentUser) : ITemplatesAppService, ITransientDependency
{
    public async Task<string> GetTenantTemplatesBasePathAsync()
    {
        var root = await FilesAppService.GetFolderAsync(settingProvider, environment, "Pacs.TemplatesPath", "App_Data/templates").ConfigureAwait(false);
        return Path.Combine(root, currentTenant.Id?.ToString() ?? "host");
    }

    public async Task<string> GetUserTemplatesBasePathAsync()
    {
        return Path.Combine(await GetTenantTemplatesBasePathAsync().ConfigureAwait(false), currentUser.Id!.Value.ToString());
    }

    public async Task UploadTenantTemplatesAsync(string folderName, List<RemoteStreamContent> files)
    {
        await WriteAsync(await GetTenantTemplatesBasePathAsync().ConfigureAwait(false), folderName, files).ConfigureAwait(false);
    }

    public async Task UploadUserTemplateAsync(string folderName, List<RemoteStreamContent> files)
    {
        await WriteAsync(await GetUserTemplatesBasePathAsync().ConfigureAwait(false), folderName, files).ConfigureAwait(false);
    }

    /// <summary>Writes each file under its own name into the named folder under the base path, creating the folder.</summary>
    private static async Task WriteAsync(string basePath, string folderName, List<RemoteStreamContent> files)
    {
        var folder = Path.Combine(basePath, folderName);
        Directory.CreateDirectory(folder);
        foreach (var file in files)
        {
            await using var stream = File.Create(Path.Combine(folder, Path.GetFileName(file.FileName)!));
            await file.GetStream().CopyToAsync(stream).ConfigureAwait(false);
        }
    }
}
