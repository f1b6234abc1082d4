/*
 * Attaches one uploaded file to several studies by adding a StudyFile row for each study. The rows
 * are all saved together, or none are when an id is unknown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace Melteria.Pacs.Studies;

public partial class StudyAppService
{
    /// <summary>Records the uploaded file on each listed study; its path is the stored name the files service looks up.</summary>
    public async Task<Result> AttachFilesToStudiesAsync(AttachFilesToStudiesDto input)
    {
        // The ids are checked first, so one unknown study fails the whole call before anything is
        // added, and the error names the first missing id. Rows are made from the database ids, so
        // a duplicated input id still gives one row per study.
        var studyIds = await dbContext.Studies.Where(x => input.StudyIds.Contains(x.Id)).Select(x => x.Id).ToListAsync().ConfigureAwait(false);
        var missing = input.StudyIds.Except(studyIds).ToList();
        if (missing.Count > 0)
        {
            return Result.Fail($"There is no study with the id {missing[0]}.");
        }
        dbContext.StudyFiles.AddRange(studyIds.Select(studyId => new StudyFile
        {
            Id = Guid.NewGuid(),
            StudyId = studyId,
            FileName = input.FileUploadDto.OriginalName,
            FilePath = input.FileUploadDto.FileName
        }));
        await dbContext.SaveChangesAsync().ConfigureAwait(false);
        return Result.Ok();
    }
}
