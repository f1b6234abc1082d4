/*
 * Declares the diagnosis DTOs, commands and service contract. The service returns Result wrappers,
 * so a missing diagnosis becomes a failure rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using FluentResults;
using Volo.Abp.Application.Dtos;

namespace Melteria.Pacs.Studies;

public class DiagnosisDto
{
    public Guid Id { get; set; }
    public string Title { get; set; }
    public string? Details { get; set; }
}

/// <summary>
/// Used for both create and update. Only update reads Id, and data-annotation validation rejects a
/// null or empty Title.
/// </summary>
public class UpdateDiagnosisDto
{
    public Guid Id { get; set; }

    [Required]
    public string Title { get; set; }

    public string? Details { get; set; }
}

public class GetDiagnosisListQuery : PagedAndSortedResultRequestDto
{
}

public class StudyDiagnosisDto
{
    public Guid DiagnosisId { get; set; }
    public string Title { get; set; }
}

/// <summary>
/// DiagnosisIds is the complete set for the study. The handler replaces the existing links rather
/// than adding to them, and drops duplicate ids.
/// </summary>
public record AddStudyDiagnosisCommand(Guid StudyId, List<Guid> DiagnosisIds);

public interface IDiagnosisAppService
{
    Task<PagedResultDto<DiagnosisDto>> GetListAsync(GetDiagnosisListQuery query);

    Task<Result<DiagnosisDto>> GetAsync(Guid id);

    Task<Result<DiagnosisDto>> CreateAsync(UpdateDiagnosisDto input);

    Task<Result<DiagnosisDto>> UpdateAsync(UpdateDiagnosisDto input);
}
