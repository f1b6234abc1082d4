using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Pacs.Application.Contracts.Commands.Studies;
using Melteria.Pacs.Pacs.Study;
using Melteria.Pacs.Studies;
using Volo.Abp.Application.Dtos;

namespace Melteria.Pacs.Application.Contracts;

public interface IStudyAppService
{
    Task<Result<StudyDto>> GetAsync(Guid id);

    Task<PagedResultDto<StudyDto>> GetListAsync(GetStudyListQuery query);

    /// <summary>The modalities that studies have.</summary>
    Task<List<string>> GetModalityListAsync();

    /// <summary>The signed-in user's current authority branch.</summary>
    Task<Guid> GetUserDefaultBranch();

    Task<Result> AssignToUserAsync(AssignToUserCommand command);

    Task<Result> ChangeListOfStudiesPriorityAsync(ChangeListOfStudiesPriorityCommand command);

    Task<ListResultDto<StudyDiagnosisDto>> GetStudyDiagnosisAsync(Guid studyId);

    Task<Result> AddDiagnosisAsync(AddStudyDiagnosisCommand command);

    Task<Result> SetStudyNoteAsync(SetStudyNoteCommand command);

    Task<Result> SuspendStudyAsync(SuspendStudyCommand command);

    Task<Result> AttachFilesToStudiesAsync(AttachFilesToStudiesDto input);

    /// <summary>The plan to split a study into one study per series of it in the PACS engine.</summary>
    Task<Result<SplitStudyPlanDto>> GetSplitPlanAsync(Guid studyId);

    /// <summary>The series of a study in the PACS engine.</summary>
    Task<List<GetStudySeriesResponce>> GetStudySeriesAsync(string dicomStudyId);
}

public class GetStudySeriesResponce
{
    public string Id { get; set; }
    public string? SeriesNumber { get; set; }
    public string? Modality { get; set; }
    public string? SeriesDescription { get; set; }
    public int InstancesCount { get; set; }
}

public class SplitStudyPlanDto
{
    public Guid StudyId { get; set; }
    public List<GetStudySeriesResponce> NewStudies { get; set; } = new();
}

public class AttachFilesToStudiesDto
{
    public FileUploadDto FileUploadDto { get; set; }
    public List<Guid> StudyIds { get; set; } = new();
}
