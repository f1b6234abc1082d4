/*
 * Backs the study files modal. GET loads the study and, for each of its files, looks up the stored
 * file by path to copy its creation time into UploadedAt. The download handler finds the stored
 * file by path and streams it back, either as an attachment or inline.
 */
using Melteria.Pacs.Application.Contracts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Content;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public class ManageFilesModalModel : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid StudyId { get; set; }

    public IReadOnlyCollection<StudyFileDto> StudyFiles { get; set; }

    private IFilesAppService FilesAppService => LazyServiceProvider.LazyGetRequiredService<IFilesAppService>();

    private IStudyAppService StudyAppService => LazyServiceProvider.LazyGetRequiredService<IStudyAppService>();

    public async Task OnGetAsync()
    {
        var study = await StudyAppService.GetAsync(StudyId).ConfigureAwait(false);

        var studyFiles = study.Value.StudyFiles.ToList();

        // Makes one file-service query per study file; a file with no stored match keeps its
        // existing UploadedAt.
        foreach (var studyFile in studyFiles)
        {
            var res = await FilesAppService.GetListAsync(new GetFilesListDto
            {
                FilePath = studyFile.FilePath
            }).ConfigureAwait(false);

            var file = res.Items.FirstOrDefault();
            if (file != null)
            {
                studyFile.UploadedAt = file.CreationTime;
            }
        }

        StudyFiles = studyFiles;
    }

    public async Task<FileResult> OnGetDownloadFileAsync(string id, bool download)
    {
        var files = await FilesAppService.GetListAsync(new GetFilesListDto
        {
            FilePath = id
        }).ConfigureAwait(false);

        // Takes the first match by path; an empty result makes First throw.
        var downloadedFile = await FilesAppService.DownloadFile(files.Items.First().Id).ConfigureAwait(false);

        // A null download name sends no file name, so the browser can show the file inline;
        // passing the original name sends it as an attachment.
        return File(downloadedFile.Item2, downloadedFile.Item1.ContentType, download ? downloadedFile.Item1.OriginalName : null);
    }
}
