/*
 * Creates and updates diagnoses. Both paths copy Title and Details onto the entity in SaveAsync,
 * which saves it and maps it back to a DTO.
 */
using System;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Pacs.EntityFrameworkCore;

namespace Melteria.Pacs.Studies;

public partial class DiagnosisAppService
{
    public async Task<Result<DiagnosisDto>> CreateAsync(UpdateDiagnosisDto input)
    {
        // The id is generated here, so CreateAsync ignores input.Id. The entity is added before
        // SaveAsync so that the single SaveChanges inserts it.
        var diagnosis = new Diagnosis { Id = Guid.NewGuid() };
        dbContext.Diagnoses.Add(diagnosis);
        return await SaveAsync(diagnosis, input).ConfigureAwait(false);
    }

    public async Task<Result<DiagnosisDto>> UpdateAsync(UpdateDiagnosisDto input)
    {
        var diagnosis = await dbContext.Diagnoses.FindAsync(input.Id).ConfigureAwait(false);
        if (diagnosis == null)
        {
            return Result.Fail($"There is no diagnosis with the id {input.Id}.");
        }
        return await SaveAsync(diagnosis, input).ConfigureAwait(false);
    }

    /// <summary>
    /// SaveAsync relies on the entity already being tracked, either added or found, so that
    /// SaveChanges writes the copied values.
    /// </summary>
    private async Task<Result<DiagnosisDto>> SaveAsync(Diagnosis diagnosis, UpdateDiagnosisDto input)
    {
        diagnosis.Title = input.Title;
        diagnosis.Details = input.Details;
        await dbContext.SaveChangesAsync().ConfigureAwait(false);
        return new DiagnosisDto { Id = diagnosis.Id, Title = diagnosis.Title, Details = diagnosis.Details };
    }
}
