/*
 * Reads diagnoses: a paged list ordered by title, and a single diagnosis by id, returned as a
 * failed result when it is missing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;

namespace Melteria.Pacs.Studies;

public partial class DiagnosisAppService(PacsDbContext dbContext) : IDiagnosisAppService, ITransientDependency
{
    public async Task<PagedResultDto<DiagnosisDto>> GetListAsync(GetDiagnosisListQuery query)
    {
        var diagnoses = dbContext.Diagnoses.AsNoTracking().OrderBy(x => x.Title);
        // Any Sorting value on the query is ignored, because the order is always by Title. The
        // total comes from a second count over the unpaged query: 45 diagnoses with skip 40 and
        // take 10 give 5 items and a total of 45.
        var items = await diagnoses.Skip(query.SkipCount).Take(query.MaxResultCount)
            .Select(x => new DiagnosisDto { Id = x.Id, Title = x.Title, Details = x.Details }).ToListAsync().ConfigureAwait(false);
        return new PagedResultDto<DiagnosisDto>(await diagnoses.CountAsync().ConfigureAwait(false), items);
    }

    public async Task<Result<DiagnosisDto>> GetAsync(Guid id)
    {
        var diagnosis = await dbContext.Diagnoses.FindAsync(id).ConfigureAwait(false);
        if (diagnosis == null)
        {
            return Result.Fail($"There is no diagnosis with the id {id}.");
        }
        return new DiagnosisDto { Id = diagnosis.Id, Title = diagnosis.Title, Details = diagnosis.Details };
    }
}
