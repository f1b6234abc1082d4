/*
 * Integration tests for attaching uploaded files to studies and for writing tenant and user
 * template files, run against the app hosted by PacsWebFactory. The constructor points the files
 * and templates settings into the factory's data folder. PostAsync reads the page's antiforgery
 * token and then sends a multipart post. UploadToBothStudiesAsync seeds two studies and uploads
 * one file to both. The tests then check the rendered HTML, the download responses and the files
 * on disk. The fixture is shared by the class, but the constructor runs again for each test and
 * writes the same settings each time.
 */
using System.Net;
using System.Net.Http.Headers;

namespace Melteria.Pacs.Web.Tests;

public class FilesTests : IClassFixture<PacsWebFactory>
{
    private const string Study1 = "A0000000-0000-0000-0000-000000000001";
    private const string Study2 = "A0000000-0000-0000-0000-000000000002";
    private readonly PacsWebFactory factory;
    private readonly string templates;

    public FilesTests(PacsWebFactory factory)
    {
        this.factory = factory;
        // The templates root is kept in a field because the template tests build their expected
        // folders from it.
        templates = Path.Combine(factory.DataFolder, "templates");
        factory.Settings["Settings:Pacs.FilesPath"] = Path.Combine(factory.DataFolder, "files");
        factory.Settings["Settings:Pacs.TemplatesPath"] = templates;
    }

    /// <summary>Posts the fields and the files (field, name, text) as multipart, with the antiforgery token of the page.</summary>
    private static async Task<HttpResponseMessage> PostAsync(HttpClient client, string url, (string, string)[] fields, params (string, string, string)[] files)
    {
        // Reads the form body of the page as text and takes what follows the first '=' as the
        // token. The token is URL-encoded there, so it is decoded before it goes into the
        // multipart body.
        var token = (await (await PacsWebFactory.FormAsync(client, url)).ReadAsStringAsync()).Split('=')[1];
        var content = new MultipartFormDataContent { { new StringContent(WebUtility.UrlDecode(token)), "__RequestVerificationToken" } };
        foreach (var (name, value) in fields)
        {
            content.Add(new StringContent(value), name);
        }
        foreach (var (field, name, text) in files)
        {
            var file = new StringContent(text);
            // The media type comes only from the extension. For example, "lab result.pdf" is sent
            // as application/pdf, while "note.txt" and "a.docx" are both sent as text/plain.
            file.Headers.ContentType = new MediaTypeHeaderValue(name.EndsWith(".pdf") ? "application/pdf" : "text/plain");
            // The three-argument Add sets the form field name and the file name in the part's
            // content disposition.
            content.Add(file, field, name);
        }
        return await client.PostAsync(url, content);
    }

    private async Task<HttpClient> UploadToBothStudiesAsync(string name)
    {
        // INSERT OR IGNORE lets several tests in the shared fixture call this without a
        // duplicate-key failure on the fixed study ids.
        factory.Sql($"""
            INSERT OR IGNORE INTO Studies (Id, DicomStudyId, PatientId, PatientRecordId, PatientName, StudyDate, Modality, Status, Priority, Laterality, NumberOfImages, Suspended, MissingScanImages, MissingOldScans, MissingPatientHistoryOrReport)
            VALUES ('{Study1}', 'd1', 'P1', '{Study1}', 'Jane', '2025-01-10 09:00:00', 'CT', 0, 0, 0, 1, 0, 0, 0, 0),
                   ('{Study2}', 'd2', 'P2', '{Study2}', 'John', '2025-01-11 09:00:00', 'MR', 0, 0, 0, 1, 0, 0, 0, 0)
            """);
        var client = await factory.SignInAsync();
        // Both ids go in the query string, and the posted StudyIds field holds them with an empty
        // entry between them. The tests that follow still expect the file on both studies.
        var response = await PostAsync(client, $"/Pacs/Studies/UploadFilesModal?StudyIds={Study1},{Study2}", [("StudyIds", $"{Study1},,{Study2}")], ("file", name, "content of " + name));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return client;
    }

    [Fact]
    public async Task one_upload_is_attached_to_every_listed_study()
    {
        var client = await UploadToBothStudiesAsync("note.txt");
        foreach (var study in new[] { Study1, Study2 })
        {
            // The file name appears as the text of a link in each study's manage-files modal.
            Assert.Contains(">note.txt</a>", await client.GetStringAsync($"/Pacs/Studies/ManageFilesModal?StudyId={study}"));
        }
    }

    [Fact]
    public async Task study_files_show_upload_time_and_open_inline_or_as_attachment()
    {
        var client = await UploadToBothStudiesAsync("lab result.pdf");
        var html = await client.GetStringAsync($"/Pacs/Studies/ManageFilesModal?StudyId={Study2}");
        // The upload time is shown with the current culture's short date and a trailing space, so
        // the test only matches the date part of the cell.
        Assert.Contains($"<td>{DateTime.Now:d} ", html);
        // Takes the href of the file's link and HTML-decodes it so that encoded ampersands in the
        // query become real separators.
        var inlineLink = WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(html, "href=\"([^\"]+)\">lab result.pdf</a>").Groups[1].Value);

        // The link carries download=false. Switching it to true must return the file as an
        // attachment under its original name and media type.
        var attachment = await client.GetAsync(inlineLink.Replace("download=false", "download=true"));
        // The file name in Content-Disposition can come back quoted, so quotes are trimmed before
        // comparing.
        Assert.Equal("lab result.pdf", attachment.Content.Headers.ContentDisposition!.FileName!.Trim('"'));
        Assert.Equal("application/pdf", attachment.Content.Headers.ContentType!.MediaType);
        Assert.Equal("content of lab result.pdf", await attachment.Content.ReadAsStringAsync());

        var inline = await client.GetAsync(inlineLink);
        // The inline request must have no Content-Disposition at all, but must have the same body.
        Assert.Null(inline.Content.Headers.ContentDisposition);
        Assert.Equal("content of lab result.pdf", await inline.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task tenant_templates_go_into_the_named_folder_and_an_empty_name_writes_nothing()
    {
        var client = await factory.SignInAsync();
        // Tenant templates go under the "host" folder of the templates root, and the page shows
        // that path.
        var basePath = Path.Combine(templates, "host");
        Assert.Contains($"<code>{basePath}</code>", await client.GetStringAsync("/Pacs/TenantTemplates"));

        // An empty folder name must re-show the page with 200 and must not write the file into the
        // base folder.
        var empty = await PostAsync(client, "/Pacs/TenantTemplates", [("FolderName", "")], ("Files", "a.docx", "a"));
        Assert.Equal(HttpStatusCode.OK, empty.StatusCode);
        Assert.False(File.Exists(Path.Combine(basePath, "a.docx")));

        var response = await PostAsync(client, "/Pacs/TenantTemplates", [("FolderName", "CT")], ("Files", "a.docx", "a"), ("Files", "b.docx", "b"));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // Both files must land in the CT subfolder. The names are sorted because GetFiles gives no
        // order.
        Assert.Equal(["a.docx", "b.docx"], Directory.GetFiles(Path.Combine(basePath, "CT")).Select(Path.GetFileName).Order());
    }

    [Fact]
    public async Task user_templates_land_under_the_users_folder()
    {
        var client = await factory.SignInAsync();
        // The user's folder is the admin id in lower case under "host". The page shows it followed
        // by "/Signature/".
        var userPath = Path.Combine(templates, "host", PacsWebFactory.AdminId.ToLowerInvariant());
        Assert.Contains($"<code>{userPath}/Signature/</code>", await client.GetStringAsync("/Pacs/UserTemplates"));

        var response = await PostAsync(client, "/Pacs/UserTemplates", [("FolderName", "Signature")], ("Files", "sign.txt", "signed"));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // The posted file must be written with its text unchanged into the named subfolder of the
        // user's folder.
        Assert.Equal("signed", File.ReadAllText(Path.Combine(userPath, "Signature", "sign.txt")));
    }
}
