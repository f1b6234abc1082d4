/*
 * Tests for the studies worklist, its filters, arrival subscriptions and the send-to-patient
 * pages, all against four seeded studies with accession numbers A1 to A4. The local SignInAsync
 * inserts the test data with INSERT OR IGNORE before signing in, so any test can call it in any
 * order on the shared database. List calls a page's List handler and reduces the JSON items to a
 * comma-separated string of accession numbers in the order returned. Lists runs many query and
 * expected pairs on one admin client.
 */
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using static Melteria.Pacs.Web.Tests.PacsWebFactory;

namespace Melteria.Pacs.Web.Tests;

public class WorklistTests(PacsWebFactory factory) : IClassFixture<PacsWebFactory>
{
    /// <summary>
    /// The study ids without their last digit. Appending 1 to 4 gives the studies, and 5 and 6 give
    /// the two subscriptions.
    /// </summary>
    private const string S = "A0000000-0000-0000-0000-00000000000";

    // Signs in, with the test data inserted.
    private Task<HttpClient> SignInAsync(string user = "admin", string password = "admin123")
    {
        const string b3 = "3F2504E0-4F89-11D3-9A0C-0305E82C3303", d = "D1000000-0000-0000-0000-000000000001";
        // A4 has patient P001 and the record id of A1, so it belongs to the same patient as A1. A2
        // alone is suspended and has the reader as verifier and the diagnosis. Admin is first
        // assigned on A1 and second assigned on A3. Admin subscribes to MR in Branch 2, and the
        // reader subscribes to CR in Branch 1.
        factory.Sql($"""
            INSERT OR IGNORE INTO Branches (Id, Name) VALUES ('{Branch1}', 'Branch 1'), ('{Branch2}', 'Branch 2'), ('{b3}', 'Branch 3');
            INSERT OR IGNORE INTO LocalUsers (Id, UserName, Name) VALUES ('{ReaderId}', 'reader', 'Dr. Reader');
            INSERT OR IGNORE INTO Diagnoses (Id, Title) VALUES ('{d}', 'Pneumonia');
            INSERT OR IGNORE INTO Studies (Id, DicomStudyId, PatientId, PatientRecordId, PatientName, PatientEmail, PatientMobile, AccessionNumber, StudyDate, Modality, BranchId, Status, Priority, Laterality,
              StudyDescription, ReferringPhysician, InsuranceCompanyName, NumberOfImages, Suspended, MissingScanImages, MissingOldScans, MissingPatientHistoryOrReport, FirstAssignedId, SecondAssignedId, ReportVerifierId) VALUES
            ('{S}1', 'd1', 'P001', '{S}1', 'John Smith', 'j@x.com', '01012345678', 'A1', '2025-01-10 09:30:00', 'CT', '{Branch1}', 0, 0, 0, 'Chest', 'House', 'Allianz', 120, 0, 0, 0, 0, '{AdminId}', NULL, NULL),
            ('{S}2', 'd2', 'P002', '{S}2', 'Mary Jones', NULL, NULL, 'A2', '2025-01-10 11:00:00', 'MR', '{Branch1}', 2, 1, 0, 'Brain MRI', 'Who', 'AXA', 0, 1, 1, 0, 0, NULL, NULL, '{ReaderId}'),
            ('{S}3', 'd3', 'P003', '{S}3', 'Ali Hassan', NULL, NULL, 'A3', '2025-01-07 08:00:00', 'CR', '{Branch2}', 3, 2, 0, 'Knee', 'House', 'Allianz', 2, 0, 0, 0, 0, NULL, '{AdminId}', NULL),
            ('{S}4', 'd4', 'P001', '{S}1', 'John Smith', NULL, NULL, 'A4', '2024-12-01 15:45:00', 'CT', '{b3}', 4, 0, 0, 'Abdomen', 'Lee', 'Met', 80, 0, 0, 0, 0, NULL, NULL, NULL);
            INSERT OR IGNORE INTO StudyDiagnoses (StudyId, DiagnosisId) VALUES ('{S}2', '{d}');
            INSERT OR IGNORE INTO StudyArrivalSubscriptions (Id, UserId, BranchIds, Modalities) VALUES ('{S}5', '{AdminId}', '["{Branch2}"]', '["MR"]'), ('{S}6', '{ReaderId}', '["{Branch1}"]', '["CR"]');
            """);
        return factory.SignInAsync(user, password);
    }

    // The accession numbers of the studies that the page's List handler returns for query.
    private static async Task<string> List(HttpClient client, string query, string page = "/Pacs/Studies")
    {
        var json = JsonDocument.Parse(await client.GetStringAsync($"{page}?handler=List&{query}")).RootElement;
        // Only accessionNumber is kept from each item. An empty item list gives "".
        return string.Join(",", json.GetProperty("items").EnumerateArray().Select(x => x.GetProperty("accessionNumber").GetString()));
    }

    [Fact]
    public async Task worklist_offers_the_users_choices_and_lists_studies()
    {
        var client = await SignInAsync();
        var html = await client.GetStringAsync("/Pacs/Studies");
        // The user's first branch is preselected, with its id in lower case.
        Assert.Contains($"<option value=\"{Branch1.ToLowerInvariant()}\" selected=\"selected\">Branch 1</option>", html);
        // By default the branch select is disabled.
        Assert.Contains("multiple=\"multiple\" disabled>", html);
        var configuration = factory.Services.GetRequiredService<IConfiguration>();
        // Setting EnforceBranchSwitch to false in the running app's configuration enables the
        // select on the next request. The value is reset to null right after, so later tests see
        // the default.
        configuration["Settings:Pacs.EnforceBranchSwitch"] = "false";
        Assert.Contains("multiple=\"multiple\" >", await client.GetStringAsync("/Pacs/Studies"));
        configuration["Settings:Pacs.EnforceBranchSwitch"] = null;
        // Branch 3 is not offered to this user.
        Assert.DoesNotContain("Branch 3", html);
        Assert.Contains("<option value=\"CR\">CR</option>", html);
        Assert.Contains(">Delivered</option>", html);
        Assert.Contains("Dr. Reader </option>", html);
        Assert.Contains(">Pneumonia</option>", html);
        foreach (var file in new[] { "/Pages/Pacs/Studies/Index.js", "/Pages/Pacs/Studies/FilterManager.js", "/Pages/Pacs/Studies/Index.css" })
        {
            Assert.Contains(file, html);
            (await client.GetAsync(file)).EnsureSuccessStatusCode();
        }
        Assert.Contains("id=\"FilterName\"", await client.GetStringAsync("/Pacs/Filters/SaveFilterModal"));
        // Branch 1 lists A2 (11:00) before A1 (09:30) on the same day, so results come newest
        // first.
        Assert.Equal("A2,A1", await List(client, $"branchId={Branch1}"));
        // A patient name that matches nothing gives an empty list for the reader as well.
        Assert.Equal("", await List(await SignInAsync("reader", "reader123"), "patientName=nobody"));
    }

    // Each query with the studies it must list.
    private async Task Lists(params (string Query, string Studies)[] cases)
    {
        var client = await SignInAsync();
        foreach (var (query, studies) in cases)
        {
            // The query is compared along with the result, so a failure shows which case broke.
            Assert.Equal((query, studies), (query, await List(client, query)));
        }
    }

    [Fact]
    public Task List_filters_by_date_range_unless_all_and_by_text_matches() => Lists(
        ("studyDateRange=2025-01-07 - 2025-01-10", "A2,A1,A3"),
        ("studyDateRange=2025-01-10 - 2025-01-10&ignoreDateFilter=true", "A2,A1,A3,A4"),
        ("patientName=SMI", "A1,A4"),
        ("patinetId=P002, P003", "A2,A3"),
        ("studyId=d3", "A3"),
        ("referringPhysician=house&insuranceCompanyName=allianz", "A1,A3"),
        ("studyDescription=mri", "A2"),
        ("skipCount=2&maxResultCount=2", "A3,A4"));

    [Fact]
    public Task List_filters_by_choices_with_null_for_none_and_by_toggles() => Lists(
        ($"branchId={Branch1.ToLowerInvariant()}&branchId={Branch2}", "A2,A1,A3"),
        ("modality=CT&modality=CR", "A1,A3,A4"),
        ("studyStatus=2&studyStatus=3", "A2,A3"),
        ("diagnosisIds=D1000000-0000-0000-0000-000000000001", "A2"),
        ($"reportVerifier={ReaderId}&reportReporter=null", "A2"),
        ("reportVerifier=null&reportReVerifier=null", "A2,A1,A3,A4"),
        ("restrictedToOwnStudiesOnly=true", "A1,A3"),
        ("includeWorkList=true", "A2"),
        ("modality=CT&suspended=true", ""));

    [Fact]
    public async Task arrival_subscriptions_are_the_users_own()
    {
        var client = await SignInAsync();
        // The list shows only admin's own subscription, by branch name, with its id in lower case
        // in the modal link.
        var list = await client.GetStringAsync("/Pacs/Studies/ArrivalSubscriptions");
        Assert.Contains("<td>Branch 2</td>", list);
        Assert.Contains($"ArrivalSubscriptionModal?Id={S.ToLowerInvariant()}5", list);
        Assert.DoesNotContain($"{S.ToLowerInvariant()}6", list);
        var own = await client.GetStringAsync($"/Pacs/Studies/ArrivalSubscriptionModal?Id={S}5");
        Assert.Contains($"<option value=\"{Branch2.ToLowerInvariant()}\" selected=\"selected\">Branch 2</option>", own);
        Assert.Contains("<option value=\"MR\" selected=\"selected\">MR</option>", own);
        Assert.DoesNotContain("Branch 3", own);
        // Opening another user's subscription by id gives a modal with nothing preselected.
        var others = await client.GetStringAsync($"/Pacs/Studies/ArrivalSubscriptionModal?Id={S}6");
        Assert.DoesNotContain("selected", others);
    }

    [Fact]
    public async Task send_to_patient_lists_studies_and_its_modal_prefills_and_validates()
    {
        var client = await SignInAsync();
        Assert.Contains("/Pages/PatientPortal/SendToPatient/Index.js", await client.GetStringAsync("/PatientPortal/SendToPatient/Index"));
        // The send-to-patient page has its own List handler, which uses the same patient filter
        // parameter as the worklist.
        Assert.Equal("A1,A4", await List(client, "patinetId=P001", "/PatientPortal/SendToPatient/Index"));
        var modal = await client.GetStringAsync($"/PatientPortal/SendToPatient/PatientInfoModal/Index?StudyId={S}1");
        Assert.Contains("John Smith", modal);
        // The modal is prefilled from the study's stored mobile number and email.
        Assert.Contains("value=\"01012345678\"", modal);
        Assert.Contains("value=\"j@x.com\"", modal);
        Assert.Contains("data-val-regex-pattern=\"^(010|011|012|015)[0-9]{8}$\"", modal);
        // For admin the Dicom option is checked by default. For the reader, below, the Report
        // option is checked instead.
        Assert.Matches("checked=\"checked\"[^>]*id=\"PatientInfo_Dicom\"", modal);
        (await client.GetAsync("/libs/jquery-validation/jquery.validate.unobtrusive.min.js")).EnsureSuccessStatusCode();
        var readerModal = await (await SignInAsync("reader", "reader123")).GetStringAsync($"/PatientPortal/SendToPatient/PatientInfoModal/Index?StudyId={S}1");
        Assert.Matches("checked=\"checked\"[^>]*id=\"PatientInfo_Report\"", readerModal);
        Assert.DoesNotMatch("checked=\"checked\"[^>]*id=\"PatientInfo_Dicom\"", readerModal);
    }
}
