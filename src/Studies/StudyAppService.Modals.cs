using System;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Pacs.Application.Contracts.Commands.Studies;
using Volo.Abp.Application.Dtos;

namespace Melteria.Pacs.Studies;

public partial class StudyAppService
{
    public Task<Result> AssignToUserAsync(AssignToUserCommand command) => throw new NotImplementedException();

    public Task<Result> ChangeListOfStudiesPriorityAsync(ChangeListOfStudiesPriorityCommand command) => throw new NotImplementedException();

    public Task<ListResultDto<StudyDiagnosisDto>> GetStudyDiagnosisAsync(Guid studyId) => throw new NotImplementedException();

    public Task<Result> AddDiagnosisAsync(AddStudyDiagnosisCommand command) => throw new NotImplementedException();

    public Task<Result> SetStudyNoteAsync(SetStudyNoteCommand command) => throw new NotImplementedException();

    public Task<Result> SuspendStudyAsync(SuspendStudyCommand command) => throw new NotImplementedException();
}
