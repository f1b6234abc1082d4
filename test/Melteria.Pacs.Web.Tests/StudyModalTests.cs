using System.Net;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Melteria.Pacs.Web.Tests;

public class StudyModalTests(PacsWebFactory factory) : IClassFixture<PacsWebFactory>
{
    private const string Patient = "11111111-0000-0000-0000-000000000001";
    private const string UserA = "AAAAAAAA-0000-0000-0000-000000000001";
    private const string UserB = "AAAAAAAA-0000-0000-0000-000000000002";
    private const string UserC = "AAAAAAAA-0000-0000-0000-000000000003";

    private string NewStudy(string columns = "", string values = "", string patient = Patient, string date = "2024-01-02 08:00:00")
    {
        var id = Guid.NewGuid().ToString().ToUpperInvariant();
        factory.Sql($"INSERT INTO Studies (Id, DicomStudyId, PatientId, PatientRecordId, PatientName, StudyDate, Modality, Status, Priority, Laterality, NumberOfImages, Suspended, MissingScanImages, MissingOldScans, MissingPatientHistoryOrReport{columns}) " +
            $"VALUES ('{id}', 'D-{id}', 'P-1', '{patient}', 'Jane Roe', '{date}', 'CT', 0, 0, 0, 1, 0, 0, 0, 0{values})");
        return id;
    }

    private Study Load(string id)
    {
        using var scope = factory.Services.CreateScope();
        return scope.ServiceProvider.GetRequiredService<PacsDbContext>().Studies.AsNoTracking().Include(x => x.Diagnoses).Single(x => x.Id == Guid.Parse(id));
    }

    private static async Task<HttpResponseMessage> PostAsync(HttpClient client, string url, params (string, string)[] fields) =>
        await client.PostAsync(url.Split('?')[0], await PacsWebFactory.FormAsync(client, url, fields));

    [Fact]
    public async Task J6_ai_result_shows_the_stored_result_and_refuses_an_unknown_study()
    {
        var id = NewStudy(", AIResult, AIResultData, AICriticalityReport", ", 2, 'nodule 4mm', 'call now'");
        var client = await factory.SignInAsync();
        var html = await client.GetStringAsync($"/Pacs/Studies/AIResultModal?StudyId={id}");
        Assert.Contains("Critical", html);
        Assert.Contains("nodule 4mm", html);
        Assert.Contains("call now", html);
        Assert.Contains("Jane Roe", html);
        var unknown = await client.GetAsync($"/Pacs/Studies/AIResultModal?StudyId={Guid.NewGuid()}");
        Assert.Equal(HttpStatusCode.Forbidden, unknown.StatusCode);
        Assert.Contains("There is no study", await unknown.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task J7_study_note_is_shown_and_replaced_and_an_unknown_study_is_not_found()
    {
        var id = NewStudy(", StudyNote", ", 'old note'");
        var client = await factory.SignInAsync();
        Assert.Contains("old note", await client.GetStringAsync($"/Pacs/Studies/StudyNoteModal?StudyId={id}"));
        var post = await PostAsync(client, $"/Pacs/Studies/StudyNoteModal?StudyId={id}", ("StudyId", id), ("StudyNote", "new note"));
        Assert.Equal(HttpStatusCode.OK, post.StatusCode);
        Assert.Equal("new note", Load(id).StudyNote);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Pacs/Studies/StudyNoteModal?StudyId={Guid.NewGuid()}")).StatusCode);
    }

    [Fact]
    public async Task J8_suspend_stores_the_flags_and_comment_and_shows_them()
    {
        var id = NewStudy();
        var client = await factory.SignInAsync();
        var post = await PostAsync(client, $"/Pacs/Studies/SuspendModal?StudyId={id}", ("StudyId", id),
            ("Data.MissingScanImages", "true"), ("Data.MissingOldScans", "false"), ("Data.MissingPatientHistoryOrReport", "true"), ("Data.Comment", "no priors"));
        Assert.Equal(HttpStatusCode.OK, post.StatusCode);
        var study = Load(id);
        Assert.True(study.Suspended && study.MissingScanImages && !study.MissingOldScans && study.MissingPatientHistoryOrReport);
        Assert.Equal("no priors", study.SuspendComment);
        var html = await client.GetStringAsync($"/Pacs/Studies/SuspendModal?StudyId={id}");
        Assert.Equal(3, html.Split("checked=\"checked\"").Length);
        Assert.Contains("no priors", html);
    }

    [Fact]
    public async Task J9_suspend_details_read_json_of_any_case_and_bad_json_gives_all_false()
    {
        var client = await factory.SignInAsync();
        var html = await client.GetStringAsync("/Pacs/Studies/SuspendDetailsModal?SuspendedData=" + Uri.EscapeDataString("{\"missingOldScans\":true,\"Comment\":\"ask ward\"}"));
        Assert.Single(html.Split("checked=\"checked\"").Skip(1));
        Assert.Contains("ask ward", html);
        Assert.DoesNotContain("checked=\"checked\"", await client.GetStringAsync("/Pacs/Studies/SuspendDetailsModal?SuspendedData=%7Bbad"));
    }

    [Fact]
    public async Task J10_assign_sets_keeps_and_clears_slots_on_every_study_and_an_unknown_study_fails_all()
    {
        factory.Sql($"INSERT INTO LocalUsers (Id, UserName, Name) VALUES ('{UserC}', 'carol', 'Dr. Carol')");
        var columns = ", FirstAssignedId, SecondAssignedId, ThirdAssignedId";
        var one = NewStudy(columns, $", '{UserA}', '{UserA}', '{UserA}'");
        var two = NewStudy(columns, $", NULL, '{UserB}', NULL");
        var client = await factory.SignInAsync();
        var url = $"/Pacs/Studies/AssignToUserModal?StudyIds={one},{two}&IsMultiple=true";
        Assert.Contains("Dr. Carol", await client.GetStringAsync(url));

        var post = await PostAsync(client, url, ("StudyIds", $"{one},{two}"), ("FirstUserId", UserC), ("SecondUserId", ""), ("ClearSecond", "true"));
        Assert.Equal(HttpStatusCode.OK, post.StatusCode);
        Assert.Equal(new[] { UserC, null, UserA }, Slots(one));
        Assert.Equal(new[] { UserC, null, null }, Slots(two));

        var failed = await PostAsync(client, url, ("StudyIds", $"{one},{Guid.NewGuid()}"), ("ThirdUserId", UserB));
        Assert.Equal(HttpStatusCode.Forbidden, failed.StatusCode);
        Assert.Equal(new[] { UserC, null, UserA }, Slots(one));
    }

    private string?[] Slots(string id)
    {
        var study = Load(id);
        return [study.FirstAssignedId?.ToString().ToUpperInvariant(), study.SecondAssignedId?.ToString().ToUpperInvariant(), study.ThirdAssignedId?.ToString().ToUpperInvariant()];
    }

    [Fact]
    public async Task J11_priority_is_set_on_every_listed_study()
    {
        var one = NewStudy();
        var two = NewStudy();
        var client = await factory.SignInAsync();
        var post = await PostAsync(client, $"/Pacs/Studies/ChangePriorityModal?StudyIds={one},{two}", ("StudyIds", $"{one},{two}"), ("Priority", "2"));
        Assert.Equal(HttpStatusCode.OK, post.StatusCode);
        Assert.All([one, two], id => Assert.Equal(Melteria.Pacs.Pacs.Study.PriorityStatus.Urgent, Load(id).Priority));
    }

    [Fact]
    public async Task J12_saving_diagnoses_replaces_the_study_set_and_both_pages_show_it()
    {
        var d = Enumerable.Range(1, 3).Select(i => $"DDDDDDDD-0000-0000-0000-00000000000{i}").ToArray();
        factory.Sql(string.Join(";", d.Select((x, i) => $"INSERT INTO Diagnoses (Id, Title) VALUES ('{x}', 'Diag {i + 1}')")));
        var id = NewStudy();
        factory.Sql($"INSERT INTO StudyDiagnoses (StudyId, DiagnosisId) VALUES ('{id}', '{d[0]}'), ('{id}', '{d[1]}')");
        var client = await factory.SignInAsync();
        var url = $"/Pacs/Studies/Diagnosis/Index?StudyId={id}";
        Assert.Contains($"<option selected=\"selected\" value=\"{d[1].ToLowerInvariant()}\">Diag 2</option>", await client.GetStringAsync(url));

        var post = await PostAsync(client, url, ("StudyId", id), ("DiagnosisIds", d[1]), ("DiagnosisIds", d[2]));
        Assert.Equal(HttpStatusCode.OK, post.StatusCode);
        Assert.Equal([d[1], d[2]], Load(id).Diagnoses.Select(x => x.DiagnosisId.ToString().ToUpperInvariant()).Order());
        var view = await client.GetStringAsync($"/Pacs/Studies/Diagnosis/ViewStudyDiagnosis?StudyId={id}");
        Assert.Contains("<li>Diag 3</li>", view);
        Assert.DoesNotContain("Diag 1", view);
    }

    [Fact]
    public async Task J13_edit_shows_the_study_and_its_choices()
    {
        factory.Sql($"INSERT OR IGNORE INTO Branches (Id, Name) VALUES ('{PacsWebFactory.Branch1}', 'Branch 1')");
        var id = NewStudy(", BranchId", $", '{PacsWebFactory.Branch1}'");
        factory.Sql($"UPDATE Studies SET Laterality = 3 WHERE Id = '{id}'");
        var html = await (await factory.SignInAsync()).GetStringAsync($"/Pacs/Studies/Edit/Index?Id={id}");
        Assert.Contains("value=\"Jane Roe\"", html);
        Assert.Contains($"<option selected=\"selected\" value=\"{PacsWebFactory.Branch1.ToLowerInvariant()}\">Branch 1</option>", html);
        Assert.Contains("<option selected=\"selected\" value=\"3\">Bilateral</option>", html);
        Assert.Contains("<option value=\"2\">Urgent</option>", html);
    }

    [Fact]
    public async Task J17_J18_merge_consult_consult_message_and_subscribe_render_with_their_ids()
    {
        factory.Sql($"INSERT OR IGNORE INTO LocalUsers (Id, UserName, Name) VALUES ('{UserB}', 'bob', 'Dr. Bob')");
        var client = await factory.SignInAsync();
        var id = Guid.NewGuid();
        Assert.Contains("action=\"/Pacs/Studies/MergeStudiesModal\"", await client.GetStringAsync("/Pacs/Studies/MergeStudiesModal"));
        var consult = await client.GetStringAsync($"/Pacs/Studies/ConsultModal?StudyId={id}&StudyCode=S-77&PatientName=John");
        Assert.Contains(id.ToString(), consult);
        Assert.Contains("S-77", consult);
        Assert.Contains("Dr. Bob", consult);
        Assert.Contains(id.ToString(), await client.GetStringAsync($"/Pacs/Studies/ConsultMessageModal?ConsultId={id}"));
        Assert.Contains(id.ToString(), await client.GetStringAsync($"/Pacs/Studies/SubscribeModal?StudyId={id}"));
    }

    [Fact]
    public async Task J19_patient_history_lists_the_patients_studies_of_every_date()
    {
        var patient = Guid.NewGuid().ToString().ToUpperInvariant();
        var old = NewStudy(patient: patient, date: "2001-05-06 07:08:09");
        NewStudy(patient: Guid.NewGuid().ToString().ToUpperInvariant());
        var client = await factory.SignInAsync();
        Assert.Contains("src=\"/Pages/Pacs/Studies/PatientHistoryModal/Index.js\"", await client.GetStringAsync($"/Pacs/Studies/PatientHistoryModal/Index?PatientId={patient}"));
        var json = await client.GetStringAsync($"/Pacs/Studies/PatientHistoryModal/Index?handler=List&PatientId={patient}");
        Assert.Contains("\"totalCount\":1", json);
        Assert.Contains(old.ToLowerInvariant(), json);
        Assert.Contains("\"status\":\"New\"", json);
        Assert.Contains("scanStudiesTable", await client.GetStringAsync("/Pages/Pacs/Studies/PatientHistoryModal/Index.js"));
    }
}
