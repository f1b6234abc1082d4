using System;
using System.Threading.Tasks;
using FluentResults;

namespace Melteria.Pacs.Studies;

public partial class StudyAppService
{
    public Task<Result> AttachFilesToStudiesAsync(AttachFilesToStudiesDto input) => throw new NotImplementedException();
}
