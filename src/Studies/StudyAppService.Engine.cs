/*
 * Asks the PACS engine over HTTP for a study's series and shapes them into DTOs, either to plan a
 * split or to list the series. ReadSeriesAsync is the shared reader. GetSplitPlanAsync turns a
 * missing study into a failed result, while GetStudySeriesAsync throws for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;

namespace Melteria.Pacs.Studies;

public partial class StudyAppService
{
    public async Task<Result<SplitStudyPlanDto>> GetSplitPlanAsync(Guid studyId)
    {
        // The study row supplies the DICOM study id. An unknown row id and an engine answer of 404
        // both end in the same failure.
        var dicomStudyId = await dbContext.Studies.Where(x => x.Id == studyId).Select(x => x.DicomStudyId).FirstOrDefaultAsync().ConfigureAwait(false);
        var series = dicomStudyId == null ? null : await ReadSeriesAsync(dicomStudyId).ConfigureAwait(false);
        if (series == null)
        {
            return Result.Fail($"There is no study with the id {studyId}.");
        }
        // A split needs at least two series. Each series becomes one planned new study, so three
        // series give three NewStudies.
        if (series.Count < 2)
        {
            return Result.Fail("The study has fewer than two series: there is nothing to split.");
        }
        return new SplitStudyPlanDto { StudyId = studyId, NewStudies = series };
    }

    public async Task<List<GetStudySeriesResponce>> GetStudySeriesAsync(string dicomStudyId)
    {
        return await ReadSeriesAsync(dicomStudyId).ConfigureAwait(false)
            ?? throw new EntityNotFoundException($"There is no study with the id {dicomStudyId} in the PACS engine.");
    }

    /// <summary>The study's series as the engine at Pacs.PacsEngineUrl lists them; null when it knows no such study.</summary>
    private async Task<List<GetStudySeriesResponce>?> ReadSeriesAsync(string dicomStudyId)
    {
        var engineUrl = await settingProvider.GetOrNullAsync("Pacs.PacsEngineUrl").ConfigureAwait(false);
        using var client = httpClientFactory.CreateClient();
        // The DICOM id is escaped as a single path segment. Only 404 means an unknown study; any
        // other non-success status throws from EnsureSuccessStatusCode.
        using var response = await client.GetAsync(engineUrl.EnsureEndsWith('/') + "studies/" + Uri.EscapeDataString(dicomStudyId) + "/series").ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        var series = await response.Content.ReadFromJsonAsync<List<EngineSeries>>().ConfigureAwait(false);
        // A missing tag gives null through GetValueOrDefault. InstancesCount is the length of the
        // engine's list of instance ids.
        return series!.Select(x => new GetStudySeriesResponce
        {
            Id = x.ID,
            SeriesNumber = x.MainDicomTags.GetValueOrDefault("SeriesNumber"),
            Modality = x.MainDicomTags.GetValueOrDefault("Modality"),
            SeriesDescription = x.MainDicomTags.GetValueOrDefault("SeriesDescription"),
            InstancesCount = x.Instances.Count
        }).ToList();
    }

    private sealed record EngineSeries(string ID, Dictionary<string, string> MainDicomTags, List<string> Instances);
}
