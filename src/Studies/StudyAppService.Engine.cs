using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;

namespace Melteria.Pacs.Studies;

public partial class StudyAppService
{
    public Task<Result<SplitStudyPlanDto>> GetSplitPlanAsync(Guid studyId) => throw new NotImplementedException();

    public Task<List<GetStudySeriesResponce>> GetStudySeriesAsync(string dicomStudyId) => throw new NotImplementedException();
}
