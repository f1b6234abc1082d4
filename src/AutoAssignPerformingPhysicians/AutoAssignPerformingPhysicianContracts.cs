using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;

namespace Melteria.Pacs.AutoAssignPerformingPhysicians;

/// <summary>The readers that a branch's studies of a modality group are assigned to on a day of the week.</summary>
public class AutoAssignPerformingPhysicianDto
{
    public Guid Id { get; set; }
    public Guid BranchId { get; set; }
    public string? BranchName { get; set; }
    public Guid ModalityGroupId { get; set; }
    public string? ModalityGroupName { get; set; }
    public DayOfWeek DayOfWeek { get; set; }
    public Guid? FirstAssignedId { get; set; }
    public string? FirstAssignedName { get; set; }
    public Guid? SecondAssignedId { get; set; }
    public string? SecondAssignedName { get; set; }
    public Guid? ThirdAssignedId { get; set; }
    public string? ThirdAssignedName { get; set; }
}

public class UpdateAutoAssignPerformingPhysicianDto : AutoAssignPerformingPhysicianDto
{
}

public interface IAutoAssignPerformingPhysicianAppService
{
    Task<Result<AutoAssignPerformingPhysicianDto>> GetAsync(Guid id);

    /// <summary>The rules, narrowed by each filter that is set.</summary>
    Task<Result<List<AutoAssignPerformingPhysicianDto>>> GetListAsync(Guid? branchId, Guid? modalityGroupId, DayOfWeek? dayOfWeek);

    Task<Result<AutoAssignPerformingPhysicianDto>> CreateAsync(UpdateAutoAssignPerformingPhysicianDto input);

    Task<Result<AutoAssignPerformingPhysicianDto>> UpdateAsync(UpdateAutoAssignPerformingPhysicianDto input);

    Task<Result> DeleteAsync(Guid id);
}
