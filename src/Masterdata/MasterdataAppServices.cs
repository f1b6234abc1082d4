/*
 * Serves the master data tables as lists for forms: a paged branch list, and unpaged SelectTwoDto
 * lists of id and text for branches, modality groups and local users, each ordered by name.
 * Everything is read straight from PacsDbContext, and the lists turn into successful FluentResults
 * values by implicit conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Masterdata.ModalityGroup;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Melteria.Masterdata.Users;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Users;

namespace Melteria.Masterdata;

public class BranchAppService(PacsDbContext dbContext) : IBranchAppService, ITransientDependency
{
    public async Task<PagedResultDto<BranchDto>> GetListAsync(GetBranchesListQuery query)
    {
        // Ordering before Skip keeps the pages stable between requests.
        var branches = dbContext.Branches.AsNoTracking().OrderBy(x => x.Name);
        var items = await branches.Skip(query.SkipCount).Take(query.MaxResultCount)
            .Select(x => new BranchDto { Id = x.Id, Name = x.Name }).ToListAsync().ConfigureAwait(false);
        // The count covers all branches, not only the page.
        return new PagedResultDto<BranchDto>(await branches.CountAsync().ConfigureAwait(false), items);
    }

    public async Task<Result<List<SelectTwoDto<Guid>>>> GetBranchesSelectTwoListAsync()
    {
        return await dbContext.Branches.OrderBy(x => x.Name)
            .Select(x => new SelectTwoDto<Guid> { Id = x.Id, Text = x.Name }).ToListAsync().ConfigureAwait(false);
    }
}

public class ModalityGroupLookupAppService(PacsDbContext dbContext) : IModalityGroupLookupAppService, ITransientDependency
{
    public async Task<Result<List<SelectTwoDto<Guid>>>> GetModalityGroupsSelectTwoListAsync()
    {
        return await dbContext.ModalityGroups.OrderBy(x => x.Name)
            .Select(x => new SelectTwoDto<Guid> { Id = x.Id, Text = x.Name }).ToListAsync().ConfigureAwait(false);
    }
}

public class LocalUserLookupAppService(PacsDbContext dbContext, ICurrentUser currentUser) : ILocalUserLookupAppService, ITransientDependency
{
    public async Task<Result<List<SelectTwoDto<Guid>>>> GetLocalUsersSelectTwoListAsync()
    {
        return await dbContext.LocalUsers.OrderBy(x => x.Name)
            .Select(x => new SelectTwoDto<Guid> { Id = x.Id, Text = x.Name }).ToListAsync().ConfigureAwait(false);
    }

    public async Task<Result<List<SelectTwoDto<Guid>>>> GetConsultableUsersSelectTwoListAsync()
    {
        var users = await GetLocalUsersSelectTwoListAsync().ConfigureAwait(false);
        // Removes the current user from the list. Value is read without a check because the lookup
        // above always returns a success. When no user is signed in, currentUser.Id is null and
        // nothing is removed.
        return users.Value.Where(x => x.Id != currentUser.Id).ToList();
    }
}
