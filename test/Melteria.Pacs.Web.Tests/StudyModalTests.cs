/*
 * Tests for the study modals: AI result, note, suspend, assign, priority, diagnoses, edit, merge,
 * consult and patient history. NewStudy and Save write rows through PacsDbContext from a new DI
 * scope. Load reads a study back, untracked, with its diagnoses, so each check sees what the pages
 * stored. PostAsync gets the antiforgery form for a page, then posts the fields as strings to the
 * page's path. A and B are random GUIDs shared by the whole class. A is never saved as a study, so
 * it serves as an unknown id and as an assigned-user id. B becomes the local user "Dr. Bob"
 * through AddUserB.
 */
using System.Net;
using Melteria.Pacs.EntityFrameworkCore;
using Melteria.Pacs.Pacs.Study;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Melteria.Pacs.Web.Tests;

public class StudyModalTests(PacsWebFactory factory) : IClassFixture<PacsWebFactory>
{
    private const string P = "/Pacs/Studies/";
    /// <summary>
    /// Static, so both values stay the same for every test in the class during one run.
    /// </summary>
    private static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid();

    /// <summary>
    /// Fills in the required study fields, lets the caller override any of them, then saves.
    /// PatientRecordId is set to the study's own id, so each new study is its own patient record
    /// unless the callback changes it.
    /// </summary>
    private Guid NewStudy(Action<Study>? set = null)
    {
        var study = new Study { Id = Guid.NewGuid(), DicomStudyId = "D", PatientId = "P-1", PatientName = "Jane Roe", StudyDate = new(2024, 1, 2), Modality = "CT" };
        study.PatientRecordId = study.Id;
        set?.Invoke(study);
        Save(study);
        return study.Id;
    }

    /// <summary>
    /// Each call opens a new scope and gets its own context. Reads therefore never return entities
    /// tracked by an earlier write.
    /// </summary>
    private PacsDbContext Db() => factory.Services.CreateScope().ServiceProvider.GetRequiredService<PacsDbContext>();

    private void Save(params object[] rows)
    {
        var db = Db();
        db.AddRange(rows);
        db.SaveChanges();
    }

    private Study Load(Guid id) => Db().Studies.AsNoTracking().Include(x => x.Diagnoses).Single(x => x.Id == id);

    /// <summary>
    /// FormAsync gets the full URL to load the form, but the post goes to the path without the
    /// query. Values are turned into strings by interpolation: a bool becomes "True" or "False", a
    /// Guid its hyphenated form, and 2 becomes "2".
    /// </summary>
    private static async Task<HttpStatusCode> PostAsync(HttpClient client, string url, params (string, object)[] fields) =>
        (await client.PostAsync(url.Split('?')[0], await PacsWebFactory.FormAsync(client, url, fields.Select(x => (x.Item1, $"{x.Item2}")).ToArray()))).StatusCode;

    private void AddUserB()
    {
        // Guards the insert so that several tests calling this on the shared database do not add B
        // twice.
        if (!Db().LocalUsers.Any(x => x.Id == B))
        {
            Save(new LocalUser { Id = B, UserName = "bob", Name = "Dr. Bob" });
        }
    }

    [Fact]
    public async Task ai_result_and_unknown_study()
    {
        var id = NewStudy(s => (s.AIResult, s.AIResultData, s.AICriticalityReport) = (AiResultEnum.Critical, "nodule 4mm", "call now"));
        var client = await factory.SignInAsync();
        Assert.Matches("Critical(.|\n)*Jane Roe(.|\n)*nodule 4mm(.|\n)*call now", await client.GetStringAsync($"{P}AIResultModal?StudyId={id}"));
        // An unknown study gives 403 on the AI modal, while the note modal below gives 404 for the
        // same id.
        Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync($"{P}AIResultModal?StudyId={A}")).StatusCode);
    }

    [Fact]
    public async Task note_shown_replaced_unknown_not_found()
    {
        var id = NewStudy(s => s.StudyNote = "old note");
        var client = await factory.SignInAsync();
        Assert.Contains("old note", await client.GetStringAsync($"{P}StudyNoteModal?StudyId={id}"));
        // Posting the note returns 200, and the stored note must be replaced, not appended to.
        Assert.Equal(HttpStatusCode.OK, await PostAsync(client, $"{P}StudyNoteModal?StudyId={id}", ("StudyId", id), ("StudyNote", "new note")));
        Assert.Equal("new note", Load(id).StudyNote);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{P}StudyNoteModal?StudyId={A}")).StatusCode);
    }

    [Fact]
    public async Task suspend_stores_flags_and_comment()
    {
        var id = NewStudy();
        var client = await factory.SignInAsync();
        Assert.Equal(HttpStatusCode.OK, await PostAsync(client, $"{P}SuspendModal?StudyId={id}", ("StudyId", id),
            ("Data.MissingScanImages", true), ("Data.MissingOldScans", false), ("Data.MissingPatientHistoryOrReport", true), ("Data.Comment", "no priors")));
        var s = Load(id);
        // Suspending sets Suspended and stores each posted flag and the comment as given.
        Assert.Equal((true, true, false, true, "no priors"), (s.Suspended, s.MissingScanImages, s.MissingOldScans, s.MissingPatientHistoryOrReport, s.SuspendComment));
        // Splitting on the checked marker gives 3 parts, so exactly two boxes are checked:
        // MissingScanImages and MissingPatientHistoryOrReport.
        Assert.Equal(3, (await client.GetStringAsync($"{P}SuspendModal?StudyId={id}")).Split("checked=\"checked\"").Length);
    }

    [Fact]
    public async Task suspend_details_from_json_or_all_false()
    {
        var client = await factory.SignInAsync();
        // The JSON mixes camelCase and PascalCase keys. Only the second of the three boxes must be
        // checked, and the comment must be shown.
        var html = await client.GetStringAsync($"{P}SuspendDetailsModal?SuspendedData=" + Uri.EscapeDataString("{\"missingOldScans\":true,\"Comment\":\"ask ward\"}"));
        Assert.Matches("disabled />(.|\n)*disabled checked=\"checked\" />(.|\n)*disabled />(.|\n)*ask ward", html);
        // "%7Bbad" decodes to "{bad", which is not valid JSON. The modal must then show every box
        // unchecked.
        Assert.DoesNotContain("checked=\"checked\"", await client.GetStringAsync($"{P}SuspendDetailsModal?SuspendedData=%7Bbad"));
    }

    [Fact]
    public async Task assign_sets_keeps_clears_on_all_studies_unknown_fails_all()
    {
        AddUserB();
        // Study one has A in all three slots. Study two has A only in the second slot.
        var one = NewStudy(s => (s.FirstAssignedId, s.SecondAssignedId, s.ThirdAssignedId) = (A, A, A));
        var two = NewStudy(s => s.SecondAssignedId = A);
        var client = await factory.SignInAsync();
        var url = $"{P}AssignToUserModal?StudyIds={one},{two}&IsMultiple=true";
        Assert.Contains("Dr. Bob", await client.GetStringAsync(url));
        // FirstUserId is B, the second slot is cleared, and ThirdUserId is not posted. So study
        // one becomes "B,,A" with its third slot kept, and study two becomes "B,,".
        Assert.Equal(HttpStatusCode.OK, await PostAsync(client, url, ("StudyIds", $"{one},{two}"), ("FirstUserId", B), ("SecondUserId", ""), ("ClearSecond", true)));
        Assert.Equal($"{B},,{A}", Slots(one));
        Assert.Equal($"{B},,", Slots(two));
        // The list includes A, which is not a study. The whole post gets 403, and study one keeps
        // "B,,A", so no study is changed.
        Assert.Equal(HttpStatusCode.Forbidden, await PostAsync(client, url, ("StudyIds", $"{one},{A}"), ("ThirdUserId", B)));
        Assert.Equal($"{B},,{A}", Slots(one));
    }

    /// <summary>
    /// "is var" always matches. The pattern only names the loaded study, so the "" branch never
    /// runs, and Single throws if the study is missing.
    /// </summary>
    private string Slots(Guid id) => Load(id) is var s ? $"{s.FirstAssignedId},{s.SecondAssignedId},{s.ThirdAssignedId}" : "";

    [Fact]
    public async Task priority_set_on_every_listed_study()
    {
        Guid one = NewStudy(), two = NewStudy();
        var client = await factory.SignInAsync();
        // The posted value 2 is stored as PriorityStatus.Urgent on both listed studies.
        Assert.Equal(HttpStatusCode.OK, await PostAsync(client, $"{P}ChangePriorityModal?StudyIds={one},{two}", ("StudyIds", $"{one},{two}"), ("Priority", 2)));
        Assert.All([one, two], id => Assert.Equal(PriorityStatus.Urgent, Load(id).Priority));
    }

    [Fact]
    public async Task diagnoses_replaced_and_shown()
    {
        // The ids are sorted up front so that d[1] and d[2] stay in the same order when the stored
        // ids are sorted later.
        var d = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() }.Order().ToArray();
        Save(d.Select((x, i) => new Diagnosis { Id = x, Title = $"Diag {i}" }).ToArray());
        // The study starts with diagnoses d[0] and d[1]. The post below must drop d[0] and add
        // d[2].
        var id = NewStudy(s => s.Diagnoses = [new() { DiagnosisId = d[0] }, new() { DiagnosisId = d[1] }]);
        var client = await factory.SignInAsync();
        var url = $"{P}Diagnosis/Index?StudyId={id}";
        // The diagnosis form preselects the study's current diagnoses, d[1] among them.
        Assert.Contains($"selected=\"selected\" value=\"{d[1]}\"", await client.GetStringAsync(url));
        Assert.Equal(HttpStatusCode.OK, await PostAsync(client, url, ("StudyId", id), ("DiagnosisIds", d[1]), ("DiagnosisIds", d[2])));
        Assert.Equal([d[1], d[2]], Load(id).Diagnoses.Select(x => x.DiagnosisId).Order());
        // The read-only view lists the new titles, Diag 1 then Diag 2, as the last items of the
        // list.
        Assert.Matches("<li>Diag 1</li>\\s*<li>Diag 2</li>\\s*</ul>", await client.GetStringAsync($"{P}Diagnosis/ViewStudyDiagnosis?StudyId={id}"));
    }

    [Fact]
    public async Task edit_shows_the_study_and_its_choices()
    {
        var branch = Guid.NewGuid();
        Save(new Branch { Id = branch, Name = "Branch X" });
        var id = NewStudy(s => s.BranchId = branch);
        var html = await (await factory.SignInAsync()).GetStringAsync($"{P}Edit/Index?Id={id}");
        // The edit form must preselect the study's branch and offer the laterality choices, such
        // as value 3 for Bilateral.
        Assert.Contains($"<option selected=\"selected\" value=\"{branch}\">Branch X</option>", html);
        Assert.Contains("<option value=\"3\">Bilateral</option>", html);
    }

    [Fact]
    public async Task merge_consult_message_subscribe_render_with_ids()
    {
        AddUserB();
        var client = await factory.SignInAsync();
        Assert.Contains($"action=\"{P}MergeStudiesModal\"", await client.GetStringAsync($"{P}MergeStudiesModal"));
        // The consult modal shows the query values it was given and lists the local users, so
        // AddUserB must run first to provide Dr. Bob.
        Assert.Matches($"{A}(.|\n)*S-77(.|\n)*John(.|\n)*Dr. Bob", await client.GetStringAsync($"{P}ConsultModal?StudyId={A}&StudyCode=S-77&PatientName=John"));
        Assert.Contains($"{A}", await client.GetStringAsync($"{P}ConsultMessageModal?ConsultId={A}"));
        Assert.Contains($"{A}", await client.GetStringAsync($"{P}SubscribeModal?StudyId={A}"));
    }

    [Fact]
    public async Task patient_history_of_every_date()
    {
        // One study is dated 2001 and another keeps the default date. The history is asked for by
        // the old study's own record id.
        var old = NewStudy(s => s.StudyDate = new(2001, 5, 6));
        NewStudy();
        var json = await (await factory.SignInAsync()).GetStringAsync($"{P}PatientHistoryModal/Index?handler=List&PatientId={old}");
        // Only the old study comes back, its date notwithstanding, and its default status is
        // serialized as the text "New".
        Assert.Matches($"\"totalCount\":1,\"items\":\\[{{\"id\":\"{old}\".*\"status\":\"New\"", json);
    }
}
