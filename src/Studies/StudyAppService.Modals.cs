/*
 * Applies the bulk and single-study edits: assignment, priority, notes, suspension and diagnoses.
 * Each edit goes through UpdateStudiesAsync, which loads the listed studies and fails on the first
 * unknown id before changing anything. It then applies the change to each study and saves once. A
 * study's diagnoses are also read here, joined with their titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Pacs.Application.Contracts.Commands.Studies;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;

namespace Melteria.Pacs.Studies;

public partial class StudyAppService
{
    /// <summary>Each slot with an id is set, each whose Clear flag is set is emptied; one unknown study fails all.</summary>
    public async Task<Result> AssignToUserAsync(AssignToUserCommand command)
    {
        // For example, ClearFirst false with FirstUserId null keeps the current first assignee.
        // ClearSecond true empties the second slot even when SecondUserId is given, because the
        // Clear flag is checked first.
        return await UpdateStudiesAsync(command.StudyIds, study =>
        {
            study.FirstAssignedId = command.ClearFirst ? null : command.FirstUserId ?? study.FirstAssignedId;
            study.SecondAssignedId = command.ClearSecond ? null : command.SecondUserId ?? study.SecondAssignedId;
            study.ThirdAssignedId = command.ClearThird ? null : command.ThirdUserId ?? study.ThirdAssignedId;
        }).ConfigureAwait(false);
    }

    public async Task<Result> ChangeListOfStudiesPriorityAsync(ChangeListOfStudiesPriorityCommand command)
    {
        return await UpdateStudiesAsync(command.StudyIds, study => study.Priority = command.Priority).ConfigureAwait(false);
    }

    public async Task<ListResultDto<StudyDiagnosisDto>> GetStudyDiagnosisAsync(Guid studyId)
    {
        // Only links whose diagnosis still exists appear, sorted by title. An unknown study gives
        // an empty list, not a failure.
        var items = await (from studyDiagnosis in dbContext.StudyDiagnoses
                           join diagnosis in dbContext.Diagnoses on studyDiagnosis.DiagnosisId equals diagnosis.Id
                           where studyDiagnosis.StudyId == studyId
                           orderby diagnosis.Title
                           select new StudyDiagnosisDto { DiagnosisId = diagnosis.Id, Title = diagnosis.Title }).ToListAsync().ConfigureAwait(false);
        return new ListResultDto<StudyDiagnosisDto>(items);
    }

    /// <summary>Replaces the study's diagnoses with the posted ones.</summary>
    public async Task<Result> AddDiagnosisAsync(AddStudyDiagnosisCommand command)
    {
        // Duplicates are removed first so that the count below compares like with like: [a, a, b]
        // becomes [a, b] and needs two known diagnoses.
        var diagnosisIds = command.DiagnosisIds.Distinct().ToList();
        var known = await dbContext.Diagnoses.CountAsync(x => diagnosisIds.Contains(x.Id)).ConfigureAwait(false);
        if (known != diagnosisIds.Count)
        {
            return Result.Fail("There is no diagnosis with one of the ids.");
        }
        // The current links are loaded here, but their removal and the new links happen inside the
        // change. They are therefore saved only if the study exists, in the same SaveChanges. An
        // empty list clears all of the study's diagnoses.
        var current = await dbContext.StudyDiagnoses.Where(x => x.StudyId == command.StudyId).ToListAsync().ConfigureAwait(false);
        return await UpdateStudiesAsync([command.StudyId], study =>
        {
            dbContext.StudyDiagnoses.RemoveRange(current);
            dbContext.StudyDiagnoses.AddRange(diagnosisIds.Select(x => new StudyDiagnosis { StudyId = study.Id, DiagnosisId = x }));
        }).ConfigureAwait(false);
    }

    public async Task<Result> SetStudyNoteAsync(SetStudyNoteCommand command)
    {
        return await UpdateStudiesAsync([command.StudyId], study => study.StudyNote = command.StudyNote).ConfigureAwait(false);
    }

    public async Task<Result> SuspendStudyAsync(SuspendStudyCommand command)
    {
        // Suspended is only ever set to true here. The three missing flags and the comment
        // overwrite any earlier values.
        return await UpdateStudiesAsync([command.StudyId], study =>
        {
            study.Suspended = true;
            study.MissingScanImages = command.MissingScanImages;
            study.MissingOldScans = command.MissingOldScans;
            study.MissingPatientHistoryOrReport = command.MissingPatientHistoryOrReport;
            study.SuspendComment = command.Comment;
        }).ConfigureAwait(false);
    }

    /// <summary>Applies the change to every listed study and saves once; an unknown id fails and saves nothing.</summary>
    private async Task<Result> UpdateStudiesAsync(IReadOnlyCollection<Guid> studyIds, Action<Study> change)
    {
        var studies = await dbContext.Studies.Where(x => studyIds.Contains(x.Id)).ToListAsync().ConfigureAwait(false);
        // Duplicate ids are harmless: the query returns each study once, so the change runs once
        // per study.
        var missing = studyIds.Where(id => studies.All(x => x.Id != id)).ToList();
        if (missing.Count > 0)
        {
            return Result.Fail($"There is no study with the id {missing[0]}.");
        }
        studies.ForEach(change);
        await dbContext.SaveChangesAsync().ConfigureAwait(false);
        return Result.Ok();
    }
}
