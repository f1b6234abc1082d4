/*
 * Checks the web app's DICOM engine features end to end against a real Orthanc server.
 * OrthancFixture starts Orthanc once per test class on a free loopback port and fills it with
 * studies through Orthanc's REST API. When the class is done, it stops the server and deletes its
 * files. Each test instance points the app's Pacs.PacsEngineUrl setting at that server and inserts
 * Studies rows whose DicomStudyId holds Orthanc's own study ids. The HIS link, series selector,
 * proxy and split modal therefore read the same data the engine holds.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;

namespace Melteria.Pacs.Web.Tests;

/// <summary>Debian's Orthanc on a free loopback port with a temporary storage folder, holding two studies
/// of patient P-ENGINE: A (accession ACC-A, series A1 and A2) and B (accession ACC-B, series B1).</summary>
public sealed class OrthancFixture : IAsyncLifetime
{
    /// <summary>
    /// Holds the generated config, Orthanc's storage, index and logs; DisposeAsync deletes it.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("orthanc-test").FullName;
    private Process? process;

    public HttpClient Engine { get; } = new();
    /// <summary>
    /// Orthanc's own resource ids (ParentStudy, ParentSeries), not DICOM UIDs; they stay empty
    /// until InitializeAsync has run.
    /// </summary>
    public string StudyA = "", SeriesA1 = "", SeriesA2 = "", StudyB = "";

    public async Task InitializeAsync()
    {
        // Port 0 makes the system pick a free port. The listener is stopped at once so that
        // Orthanc can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Engine.BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        var config = Path.Combine(folder, "orthanc.json");
        // Limits Orthanc to its REST API on this machine: no remote access, no authentication, no
        // DICOM network server and no plugins.
        File.WriteAllText(config, JsonSerializer.Serialize(new
        {
            StorageDirectory = folder, IndexDirectory = folder, HttpPort = port, RemoteAccessAllowed = false,
            AuthenticationEnabled = false, DicomServerEnabled = false, Plugins = Array.Empty<string>()
        }));
        process = Process.Start("/usr/sbin/Orthanc", [$"--logdir={folder}", config]);
        // Retries GET system every 100 ms until a request completes without throwing, whatever its
        // status. After 100 tries, about 10 seconds, the assertion fails.
        for (var i = 0; !(await Engine.GetAsync("system").ContinueWith(t => t.IsCompletedSuccessfully)); i++)
        {
            Assert.True(i < 100, "Orthanc did not start");
            await Task.Delay(100);
        }
        (StudyA, SeriesA1) = await CreateAsync("1.2.826.0.1.1", "1.2.826.0.1.1.1", "ACC-A", "CT");
        (_, SeriesA2) = await CreateAsync("1.2.826.0.1.1", "1.2.826.0.1.1.2", "ACC-A", "CT");
        (StudyB, _) = await CreateAsync("1.2.826.0.1.2", "1.2.826.0.1.2.1", "ACC-B", "MR");
    }

    /// <summary>
    /// Creates one instance of patient P-ENGINE, with Force letting the given tags set the UIDs.
    /// InitializeAsync gives A1 and A2 the same study UID, so they become two series of one study,
    /// while B gets its own study.
    /// </summary>
    private async Task<(string Study, string Series)> CreateAsync(string studyUid, string seriesUid, string accession, string modality)
    {
        var response = await Engine.PostAsJsonAsync("tools/create-dicom", new
        {
            Force = true,
            Tags = new { PatientID = "P-ENGINE", StudyInstanceUID = studyUid, SeriesInstanceUID = seriesUid, AccessionNumber = accession, Modality = modality }
        }, JsonSerializerOptions.Default);
        var answer = await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JsonElement>();
        return (answer.GetProperty("ParentStudy").GetString()!, answer.GetProperty("ParentSeries").GetString()!);
    }

    public Task DisposeAsync()
    {
        // Kills Orthanc and its child processes and waits for the exit before deleting the folder
        // it writes to.
        process?.Kill(true);
        process?.WaitForExit();
        Directory.Delete(folder, true);
        return Task.CompletedTask;
    }
}

public class EngineTests : IClassFixture<PacsWebFactory>, IClassFixture<OrthancFixture>
{
    private const string IdA = "A0000000-0000-0000-0000-00000000000A", IdB = "B0000000-0000-0000-0000-00000000000B";
    private readonly PacsWebFactory factory;
    private readonly OrthancFixture engine;

    /// <summary>
    /// xUnit runs this before every test. INSERT OR IGNORE keeps the repeated seeding from failing,
    /// and both rows share patient P-ENGINE and PatientRecordId IdA.
    /// </summary>
    public EngineTests(PacsWebFactory factory, OrthancFixture engine)
    {
        (this.factory, this.engine) = (factory, engine);
        factory.Settings["Settings:Pacs.PacsEngineUrl"] = engine.Engine.BaseAddress!.ToString();
        factory.Sql($"""
            INSERT OR IGNORE INTO Studies (Id, DicomStudyId, PatientId, PatientRecordId, PatientName, AccessionNumber, StudyDate, Modality,
              Status, Priority, Laterality, NumberOfImages, Suspended, MissingScanImages, MissingOldScans, MissingPatientHistoryOrReport) VALUES
            ('{IdA}', '{engine.StudyA}', 'P-ENGINE', '{IdA}', 'Doe^Jane', 'ACC-A', '2025-01-02 10:00:00', 'CT', 0, 0, 0, 2, 0, 0, 0, 0),
            ('{IdB}', '{engine.StudyB}', 'P-ENGINE', '{IdA}', 'Doe^Jane', 'ACC-B', '2025-01-01 10:00:00', 'MR', 0, 0, 0, 1, 0, 0, 0, 0)
            """);
    }

    [Fact]
    public async Task his_link_checks_the_credentials_then_redirects_to_the_viewer_with_the_studies_uids_or_answers_404()
    {
        // A client with no sign-in, since the HIS link takes UserName and Password from the query.
        var client = factory.Client();
        var viewer = "http://127.0.0.1:8042/ohif/viewer?StudyInstanceUIDs=";
        const string user = "UserName=reader&Password=reader123";
        // By patient, both studies' UIDs come back comma-joined, A first; by AdmissionId
        // (accession ACC-B), only B. No match or no search term gives 404, and missing or wrong
        // credentials give 401.
        Assert.Equal(viewer + "1.2.826.0.1.1,1.2.826.0.1.2", (await client.GetAsync("/HIS/Index?PatientId=P-ENGINE&" + user)).Headers.Location!.ToString());
        Assert.Equal(viewer + "1.2.826.0.1.2", (await client.GetAsync("/HIS/Index?AdmissionId=ACC-B&" + user)).Headers.Location!.ToString());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/HIS/Index?PatientId=nobody&" + user)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/HIS/Index?" + user)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/HIS/Index?PatientId=P-ENGINE")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/HIS/Index?PatientId=P-ENGINE&UserName=reader&Password=wrong")).StatusCode);
    }

    [Fact]
    public async Task series_selector_lists_the_series_and_its_post_returns_the_ticked_ones()
    {
        var client = await factory.SignInAsync();
        var url = "/Pacs/Downloads/SeriesSelectorModal?DicomStudyId=" + engine.StudyA;
        var html = await client.GetStringAsync(url);
        Assert.Contains($"name=\"SelectedSeries\" value=\"{engine.SeriesA1}\"", html);
        Assert.Contains($"name=\"SelectedSeries\" value=\"{engine.SeriesA2}\"", html);
        // Posting one ticked series answers with a JSON array of just that series id.
        var answer = await client.PostAsync(url, await PacsWebFactory.FormAsync(client, url, ("SelectedSeries", engine.SeriesA2)));
        Assert.Equal([engine.SeriesA2], (await answer.Content.ReadFromJsonAsync<string[]>())!);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Pacs/Downloads/SeriesSelectorModal?DicomStudyId=nope")).StatusCode);
        Assert.Contains("<h2>Downloads</h2>", await client.GetStringAsync("/Pacs/Downloads"));
        Assert.Contains("Upload study", await client.GetStringAsync("/Pacs/UploadStudyModal"));
    }

    [Fact]
    public async Task proxy_streams_the_engines_answers_to_signed_in_users()
    {
        var client = await factory.SignInAsync();
        // The archive is Orthanc's zip of the series; its first two bytes must be PK, the zip
        // signature.
        var archive = await client.GetAsync($"/api/Pacs/dicomengine/series/{engine.SeriesA1}/archive");
        Assert.Equal("application/zip", archive.Content.Headers.ContentType!.MediaType);
        Assert.Equal("PK"u8.ToArray(), (await archive.Content.ReadAsByteArrayAsync())[..2]);
        Assert.Contains("\"MainDicomTags\"", await client.GetStringAsync("/api/Pacs/dicomengine/studies?expand"));
        // Orthanc's 404 for an unknown series reaches the caller, while an anonymous client is
        // redirected instead of served.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Pacs/dicomengine/series/nope")).StatusCode);
        Assert.Equal(HttpStatusCode.Redirect, (await factory.Client().GetAsync($"/api/Pacs/dicomengine/series/{engine.SeriesA1}/archive")).StatusCode);
    }

    [Fact]
    public async Task split_modal_shows_one_new_study_per_series_or_why_not()
    {
        var client = await factory.SignInAsync();
        var plan = await client.GetStringAsync("/Pacs/Studies/SplitStudyModal?StudyId=" + IdA);
        // Study A has two series, so the plan lists two items; splitting on the item tag gives one
        // more piece than there are items.
        Assert.Contains("The study splits into 2 new studies", plan);
        Assert.Equal(2, plan.Split("<li class=\"list-group-item\">").Length - 1);
        // A one-series study and an id with no row each get a message instead of a plan.
        Assert.Contains("fewer than two series", await client.GetStringAsync("/Pacs/Studies/SplitStudyModal?StudyId=" + IdB));
        Assert.Contains("There is no study", await client.GetStringAsync("/Pacs/Studies/SplitStudyModal?StudyId=" + Guid.NewGuid()));
    }
}
