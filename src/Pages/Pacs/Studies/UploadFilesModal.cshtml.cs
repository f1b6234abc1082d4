/*
 * Uploads one posted file under the Pacs.study.UploadFiles policy and attaches it to the studies
 * listed in StudyIds. The file is stored first. The study ids are parsed and the attach call is
 * made only when the upload returns a result with a file name.
 */
using Melteria.Pacs.Application.Contracts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Content;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize("Pacs.study.UploadFiles")]
public class UploadFilesModalModel : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public string StudyIds { get; set; }

    private IFilesAppService FilesAppService => LazyServiceProvider.LazyGetRequiredService<IFilesAppService>();

    private IStudyAppService StudyAppService => LazyServiceProvider.LazyGetRequiredService<IStudyAppService>();

    public void OnGet()
    {
    }

    public async Task OnPostAsync(IFormFile file)
    {
        var content = new RemoteStreamContent(file.OpenReadStream(), file.FileName, file.ContentType);
        var res = await FilesAppService.Upload(content).ConfigureAwait(false);

        if (res is not null && !String.IsNullOrWhiteSpace(res.FileName))
        {
            // Blank pieces are dropped and the rest are trimmed, so "x, ,y," yields two Guids; a
            // piece that is not a Guid still makes Guid.Parse throw after the upload.
            var studyIds = StudyIds.Split(',', StringSplitOptions.None)
                                   .Where(x => !string.IsNullOrWhiteSpace(x))
                                   .Select(x => Guid.Parse(x.Trim())).ToList();

            await StudyAppService.AttachFilesToStudiesAsync(new AttachFilesToStudiesDto
            {
                FileUploadDto = res,
                StudyIds = studyIds
            }).ConfigureAwait(false);
        }
    }
}
