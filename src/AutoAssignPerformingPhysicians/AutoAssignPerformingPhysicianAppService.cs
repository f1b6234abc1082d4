/*
 * Keeps the rules that name up to three readers for a branch, modality group and weekday, as
 * create, read, update and delete operations on PacsDbContext that return FluentResults values.
 * Every read goes through WithNames, which projects untracked rules into DTOs with names looked up
 * from the master data tables in the same query. CreateAsync and UpdateAsync both end in
 * SaveAsync, which copies the input's fields, saves, and reads the rule back through GetAsync so
 * callers get the names too. Unknown ids come back as failed results, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;

namespace Melteria.Pacs.AutoAssignPerformingPhysicians;

public class AutoAssignPerformingPhysicianAppService(PacsDbContext dbContext) : IAutoAssignPerformingPhysicianAppService, ITransientDependency
{
    public async Task<Result<AutoAssignPerformingPhysicianDto>> GetAsync(Guid id)
    {
        var rule = await WithNames(dbContext.AutoAssignPerformingPhysicians.Where(x => x.Id == id)).FirstOrDefaultAsync().ConfigureAwait(false);
        if (rule == null)
        {
            return Result.Fail($"There is no auto-assign rule with the id {id}.");
        }
        // The DTO converts implicitly to a successful Result.
        return rule;
    }

    public async Task<Result<List<AutoAssignPerformingPhysicianDto>>> GetListAsync(Guid? branchId, Guid? modalityGroupId, DayOfWeek? dayOfWeek)
    {
        var rules = dbContext.AutoAssignPerformingPhysicians.AsQueryable();
        // Each filter applies only when given; with all three null every rule is listed.
        if (branchId.HasValue)
        {
            rules = rules.Where(x => x.BranchId == branchId.Value);
        }
        if (modalityGroupId.HasValue)
        {
            rules = rules.Where(x => x.ModalityGroupId == modalityGroupId.Value);
        }
        if (dayOfWeek.HasValue)
        {
            rules = rules.Where(x => x.DayOfWeek == dayOfWeek.Value);
        }
        // Sorted by branch name, then modality group name, then DayOfWeek's numeric value, so
        // Sunday (0) comes before Monday (1).
        return await WithNames(rules).OrderBy(x => x.BranchName).ThenBy(x => x.ModalityGroupName).ThenBy(x => x.DayOfWeek)
            .ToListAsync().ConfigureAwait(false);
    }

    public async Task<Result<AutoAssignPerformingPhysicianDto>> CreateAsync(UpdateAutoAssignPerformingPhysicianDto input)
    {
        // The id is set here, before SaveAsync, because SaveAsync reads the rule back by this id.
        var rule = new AutoAssignPerformingPhysician { Id = Guid.NewGuid() };
        dbContext.AutoAssignPerformingPhysicians.Add(rule);
        return await SaveAsync(rule, input).ConfigureAwait(false);
    }

    public async Task<Result<AutoAssignPerformingPhysicianDto>> UpdateAsync(UpdateAutoAssignPerformingPhysicianDto input)
    {
        // FindAsync returns a tracked entity, so the field changes made in SaveAsync are written
        // by SaveChangesAsync.
        var rule = await dbContext.AutoAssignPerformingPhysicians.FindAsync(input.Id).ConfigureAwait(false);
        if (rule == null)
        {
            return Result.Fail($"There is no auto-assign rule with the id {input.Id}.");
        }
        return await SaveAsync(rule, input).ConfigureAwait(false);
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        // ExecuteDeleteAsync deletes in the database without loading the rule and returns the
        // affected row count, so 0 means the id did not exist.
        var deleted = await dbContext.AutoAssignPerformingPhysicians.Where(x => x.Id == id).ExecuteDeleteAsync().ConfigureAwait(false);
        return deleted == 0 ? Result.Fail($"There is no auto-assign rule with the id {id}.") : Result.Ok();
    }

    private async Task<Result<AutoAssignPerformingPhysicianDto>> SaveAsync(AutoAssignPerformingPhysician rule, UpdateAutoAssignPerformingPhysicianDto input)
    {
        rule.BranchId = input.BranchId;
        rule.ModalityGroupId = input.ModalityGroupId;
        rule.DayOfWeek = input.DayOfWeek;
        rule.FirstAssignedId = input.FirstAssignedId;
        rule.SecondAssignedId = input.SecondAssignedId;
        rule.ThirdAssignedId = input.ThirdAssignedId;
        await dbContext.SaveChangesAsync().ConfigureAwait(false);
        // Reading back returns the saved values along with their display names.
        return await GetAsync(rule.Id).ConfigureAwait(false);
    }

    /// <summary>The rules with the names of their branch, modality group and readers from the master data.</summary>
    private IQueryable<AutoAssignPerformingPhysicianDto> WithNames(IQueryable<AutoAssignPerformingPhysician> rules)
    {
        // Each name is a correlated subquery; a missing master data row or a null reader id gives
        // a null name instead of dropping the rule.
        return rules.AsNoTracking().Select(x => new AutoAssignPerformingPhysicianDto
        {
            Id = x.Id,
            BranchId = x.BranchId,
            BranchName = dbContext.Branches.Where(b => b.Id == x.BranchId).Select(b => b.Name).FirstOrDefault(),
            ModalityGroupId = x.ModalityGroupId,
            ModalityGroupName = dbContext.ModalityGroups.Where(g => g.Id == x.ModalityGroupId).Select(g => g.Name).FirstOrDefault(),
            DayOfWeek = x.DayOfWeek,
            FirstAssignedId = x.FirstAssignedId,
            FirstAssignedName = dbContext.LocalUsers.Where(u => u.Id == x.FirstAssignedId).Select(u => u.Name).FirstOrDefault(),
            SecondAssignedId = x.SecondAssignedId,
            SecondAssignedName = dbContext.LocalUsers.Where(u => u.Id == x.SecondAssignedId).Select(u => u.Name).FirstOrDefault(),
            ThirdAssignedId = x.ThirdAssignedId,
            ThirdAssignedName = dbContext.LocalUsers.Where(u => u.Id == x.ThirdAssignedId).Select(u => u.Name).FirstOrDefault(),
        });
    }
}
