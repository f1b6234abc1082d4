/*
 * Drives the web app's administration pages over HTTP: diagnoses, automatic physician-assignment
 * rules, audit logs, dashboards and user preferences. Tests seed rows with raw SQL through
 * factory.Sql and sign in through factory.SignInAsync, either with the default account used for
 * writes or with the reader account. They build posts with PacsWebFactory.FormAsync and check the
 * returned HTML or JSON by substring or regex. The factory is an IClassFixture, so all tests of
 * the class share one instance. Because of that, seeding uses INSERT OR IGNORE, and some checks
 * count on what other tests did or did not add.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace Melteria.Pacs.Web.Tests;

public class AdministrationTests(PacsWebFactory factory) : IClassFixture<PacsWebFactory>
{
    private const string NoId = "00000000-0000-0000-0000-000000000000";
    /// <summary>
    /// Id of the modality group that MasterData seeds. The audit log test also uses it as an
    /// arbitrary id that the pages must echo back.
    /// </summary>
    private const string CtGroup = "11111111-0000-0000-0000-000000000001";

    /// <summary>
    /// Seeds two branches, the user Dr. Admin and the CT group. INSERT OR IGNORE skips rows already
    /// present, so any test can call it again on the shared factory without failing.
    /// </summary>
    private void MasterData() => factory.Sql($"""
        INSERT OR IGNORE INTO Branches (Id, Name) VALUES ('{PacsWebFactory.Branch1}', 'Branch 1'), ('{PacsWebFactory.Branch2}', 'Branch 2');
        INSERT OR IGNORE INTO LocalUsers (Id, UserName, Name) VALUES ('{PacsWebFactory.AdminId}', 'admin', 'Dr. Admin');
        INSERT OR IGNORE INTO ModalityGroups (Id, Name) VALUES ('{CtGroup}', 'CT group');
        """);

    [Fact]
    public async Task diagnoses_are_added_listed_and_renamed_and_a_missing_title_shows_the_form_again()
    {
        var client = await factory.SignInAsync();
        const string form = "/Diagnoses/AddEdit/Index";
        // An empty title fails the required-field check, so the answer is the form again with the
        // message, not a redirect.
        var missing = await client.PostAsync(form, await PacsWebFactory.FormAsync(client, form, ("Id", NoId), ("Diagnosis.Title", "")));
        Assert.Contains("The Title field is required.", await missing.Content.ReadAsStringAsync());

        var added = await client.PostAsync(form, await PacsWebFactory.FormAsync(client, form, ("Id", NoId), ("Diagnosis.Title", "Pneumonia")));
        // Reads the redirect's Location, so it relies on the client handing back the redirect
        // rather than following it.
        Assert.Equal("/Diagnoses", added.Headers.Location!.ToString());
        var list = await client.GetStringAsync("/Diagnoses/Index");
        Assert.Contains("<td>Pneumonia</td>", list);
        Assert.Contains("href=\"/Diagnoses/AddEdit\"", list);

        // Takes the first edit link, which is the Pneumonia row only while no other diagnosis is
        // listed.
        var id = Regex.Match(list, "AddEdit\\?Id=([0-9a-f-]+)").Groups[1].Value;
        Assert.Contains("value=\"Pneumonia\"", await client.GetStringAsync($"{form}?Id={id}"));
        // Posting the scraped Id renames that row. The old title must be gone, so the edit
        // replaced it rather than adding a second diagnosis.
        await client.PostAsync(form, await PacsWebFactory.FormAsync(client, form, ("Id", id), ("Diagnosis.Title", "Lobar pneumonia")));
        list = await client.GetStringAsync("/Diagnoses/Index");
        Assert.Contains("<td>Lobar pneumonia</td>", list);
        Assert.DoesNotContain("<td>Pneumonia</td>", list);

        // A random Id matches no diagnosis, so the post gives 404 instead of creating one.
        var unknown = await client.PostAsync(form, await PacsWebFactory.FormAsync(client, form, ("Id", Guid.NewGuid().ToString()), ("Diagnosis.Title", "x")));
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
    }

    [Fact]
    public async Task rules_are_added_found_by_the_filters_edited_and_deleted_only_with_the_delete_permission()
    {
        MasterData();
        var admin = await factory.SignInAsync();
        const string form = "/AutoAssignPerformingPhysician/AddEdit/Index";
        const string list = "/AutoAssignPerformingPhysician/Index?handler=List";
        (string, string)[] Rule(string id, string day) =>
        [
            ("Id", id), ("AutoAssignPerformingPhysician.BranchId", PacsWebFactory.Branch2), ("AutoAssignPerformingPhysician.ModalityGroupId", CtGroup),
            ("AutoAssignPerformingPhysician.DayOfWeek", day), ("AutoAssignPerformingPhysician.FirstAssignedId", PacsWebFactory.AdminId),
            ("AutoAssignPerformingPhysician.SecondAssignedId", ""), ("AutoAssignPerformingPhysician.ThirdAssignedId", ""),
        ];
        // Rule builds the fields of a Branch 2, CT group rule with the seeded admin as first
        // physician and the second and third left blank. The add answers with JSON, and its id is
        // read back.
        var added = await admin.PostAsync(form, await PacsWebFactory.FormAsync(admin, form, Rule(NoId, "1")));
        var id = Regex.Match(await added.Content.ReadAsStringAsync(), "\"id\":\"([0-9a-f-]+)\"").Groups[1].Value;

        // The List handler answers with JSON and filters on branchId, modalityId and dayOfWeek.
        // All three match here, and the names are joined in from the seeded rows.
        var found = await admin.GetStringAsync($"{list}&branchId={PacsWebFactory.Branch2}&modalityId={CtGroup}&dayOfWeek=1");
        Assert.Contains("\"branchName\":\"Branch 2\",\"modalityGroupId\":\"11111111-0000-0000-0000-000000000001\",\"modalityGroupName\":\"CT group\",\"dayOfWeek\":1", found);
        Assert.Contains("\"firstAssignedName\":\"Dr. Admin\"", found);
        // Branch 1 has no rule, so the list is empty even with the other filters blank.
        Assert.Equal("[]", await admin.GetStringAsync($"{list}&branchId={PacsWebFactory.Branch1}&modalityId=&dayOfWeek="));

        // After the edit to day 3, the rule is found by day 3 and no longer by day 1: it was
        // moved, not copied.
        await admin.PostAsync(form, await PacsWebFactory.FormAsync(admin, $"{form}?Id={id}", Rule(id, "3")));
        Assert.Contains(id, await admin.GetStringAsync($"{list}&dayOfWeek=3"));
        Assert.Equal("[]", await admin.GetStringAsync($"{list}&dayOfWeek=1"));

        const string index = "/AutoAssignPerformingPhysician/Index";
        // The reader gets no add button, and its delete is refused with 403.
        var reader = await factory.SignInAsync("reader", "reader123");
        Assert.DoesNotContain("btnAdd", await reader.GetStringAsync(index));
        var refused = await reader.PostAsync($"{index}?handler=Delete", await PacsWebFactory.FormAsync(reader, index, ("id", id)));
        Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);

        // The unfiltered list is empty afterwards only if no other test left a rule behind.
        var deleted = await admin.PostAsync($"{index}?handler=Delete", await PacsWebFactory.FormAsync(admin, index, ("id", id)));
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.Equal("[]", await admin.GetStringAsync(list));
    }

    [Fact]
    public async Task audit_log_pages_render_their_choices_and_ids()
    {
        MasterData();
        var client = await factory.SignInAsync();
        var studyLogs = await client.GetStringAsync("/Pacs/AuditLogs/Study");
        Assert.Contains($">Branch 2</option>", studyLogs);
        // The user choice's value is the admin id in lower case.
        Assert.Contains($"<option value=\"{PacsWebFactory.AdminId.ToLowerInvariant()}\">Dr. Admin</option>", studyLogs);
        // CtGroup and 1.2.3 serve only as ids that the log pages must show in their dd elements.
        var studyLog = await client.GetStringAsync($"/Pacs/AuditLogs/Study/StudyLog/StudyLog?Id={CtGroup}&StudyId=1.2.3");
        Assert.Contains($"<dd id=\"logId\">{CtGroup}</dd>", studyLog);
        Assert.Contains("<dd id=\"studyId\">1.2.3</dd>", studyLog);
        Assert.Contains("User logs", await client.GetStringAsync("/Pacs/AuditLogs/LocalUser"));
        Assert.Contains($"<dd id=\"localUserId\">{CtGroup}</dd>", await client.GetStringAsync($"/Pacs/AuditLogs/LocalUser/LocalUserLog/LocalUserLog?LocalUserId={CtGroup}"));
    }

    [Fact]
    public async Task dashboards_render_their_branch_and_modality_choices()
    {
        MasterData();
        // A CT study is seeded first, and the statistics page is then expected to offer CT among
        // its modality choices.
        factory.Sql("""
            INSERT OR IGNORE INTO Studies (Id, DicomStudyId, PatientId, PatientRecordId, PatientName, StudyDate, Modality, Status, Priority, Laterality, NumberOfImages, Suspended, MissingScanImages, MissingOldScans, MissingPatientHistoryOrReport)
            VALUES ('AAAAAAAA-0000-0000-0000-000000000001', '1.2.3', 'P1', 'BBBBBBBB-0000-0000-0000-000000000001', 'Doe^John', '2026-12-01 10:00:00', 'CT', 0, 0, 0, 1, 0, 0, 0, 0);
            """);
        var client = await factory.SignInAsync();
        var statistics = await client.GetStringAsync("/Dashboards/Index");
        Assert.Contains(">Branch 1</option>", statistics);
        Assert.Contains("<option value=\"CT\">CT</option>", statistics);
        Assert.Contains(">Branch 2</option>", await client.GetStringAsync("/Dashboards/Imaging"));
    }

    [Fact]
    public async Task preferences_show_the_settings_as_ticked_or_not()
    {
        // A separate factory, disposed at the end, so this setting never reaches the shared
        // fixture. StopNotifications set to true renders ticked, while UseLocalPacs, left unset,
        // renders unticked.
        using var preferences = new PacsWebFactory();
        preferences.Settings["Settings:Pacs.StopNotifications"] = "true";
        var html = await (await preferences.SignInAsync()).GetStringAsync("/UserPreferences/Index");
        Assert.Contains("name=\"Preferences.StopNotifications\" value=\"true\" checked=\"checked\"", html);
        Assert.Contains("name=\"Preferences.UseLocalPacs\" value=\"true\" />", html);
    }
}
