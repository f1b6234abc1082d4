using System;
using System.Collections.Generic;
using Melteria.Pacs.Pacs.Study;

namespace Melteria.Pacs.Application.Contracts.Commands.Studies;

/// <summary>Each reader slot with an id is set, each whose Clear flag is set is emptied, the others are kept.</summary>
public record AssignToUserCommand(
    Guid? FirstUserId,
    Guid? SecondUserId,
    Guid? ThirdUserId,
    bool ClearFirst,
    bool ClearSecond,
    bool ClearThird,
    Guid[] StudyIds);

public record ChangeListOfStudiesPriorityCommand(List<Guid> StudyIds, PriorityStatus Priority);

public record SetStudyNoteCommand(string StudyNote, Guid StudyId);

public record SuspendStudyCommand(
    Guid StudyId,
    bool MissingScanImages,
    bool MissingOldScans,
    bool MissingPatientHistoryOrReport,
    string Comment);
