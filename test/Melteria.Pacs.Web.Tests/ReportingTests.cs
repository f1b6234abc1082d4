/*
 * Tests for the report editor, the desktop-editor link, the report versions and templates modals,
 * and the WOPI session tokens. ReportingFactory starts an external Python HTTP server on a free
 * loopback port before the app runs. It points the WopiClientUrl setting at that server, waits
 * until its discovery address answers, and kills the process when the factory is disposed.
 * Validate checks tokens taken from pages against parameters built by
 * WopiSessionTokenValidation.Apply from the app's own options. The last test drives
 * WopiSessionTokenProvider and Apply directly, outside the web host.
 */
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text.RegularExpressions;
using Melteria.Pacs.Web.Reporting.WopiSession;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

namespace Melteria.Pacs.Web.Tests;

/// <summary>The program with the WOPI client stand-in running on a free loopback port.</summary>
public class ReportingFactory : PacsWebFactory
{
    /// <summary>
    /// The handle of the server process, kept so that Dispose can kill it.
    /// </summary>
    private readonly Process wopiClient;

    public ReportingFactory()
    {
        // Port 0 makes the OS pick a free port. The listener is stopped right after reading the
        // port so the script can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        var serve = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/wopi-client/serve.py");
        // The script path is relative to the test binaries. The port is the last five characters
        // of the URL with any leading ':' removed, so ":5123" becomes "5123" and "51234" stays
        // "51234".
        wopiClient = Process.Start("python3", [serve, url[^5..].TrimStart(':')])!;
        Settings["Settings:Pacs.WopiClientUrl"] = url;
        using var http = new HttpClient();
        // Polls discovery until it answers. Failures with i from 0 to 49 sleep 100 ms and retry.
        // The failure at i = 50 is not caught, so startup gives up with an exception after about
        // five seconds.
        for (var i = 0; ; i++)
        {
            try { http.GetStringAsync(url + "/hosting/discovery").Wait(); break; }
            catch when (i < 50) { Thread.Sleep(100); }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Kills the server before the base host is disposed, so no Python process outlives the
        // fixture.
        wopiClient.Kill();
        base.Dispose(disposing);
    }
}

public class ReportingTests(ReportingFactory factory) : IClassFixture<ReportingFactory>
{
    private const string StudyId = "5B1A0000-0000-0000-0000-000000000001";

    /// <summary>
    /// Starts from empty parameters and lets Apply add the app's key, issuer and audience.
    /// ValidateToken throws on any failure, so returning means the token is valid under the app's
    /// settings.
    /// </summary>
    private JwtSecurityToken Validate(string token)
    {
        var parameters = new TokenValidationParameters();
        WopiSessionTokenValidation.Apply(parameters, factory.Services.GetRequiredService<IOptions<WopiSessionTokenOptions>>().Value);
        new JwtSecurityTokenHandler().ValidateToken(token, parameters, out var validated);
        return (JwtSecurityToken)validated;
    }

    [Fact]
    public async Task editor_page_holds_the_token_and_posts_to_the_editor_with_the_file_address()
    {
        var client = await factory.SignInAsync();
        var html = await client.GetStringAsync($"/Reporting/Editor/Index?Id={StudyId}&WopiAction=edit");
        // The form must post to the editor page of the configured client URL. WOPISrc must be the
        // URL-encoded file address for the study, followed by css_variables.
        Assert.Contains($"action=\"{factory.Settings["Settings:Pacs.WopiClientUrl"]}/editor.html?WOPISrc=http%3A%2F%2F127.0.0.1%3A5000%2Fwopi%2Ffiles%2F{StudyId}&css_variables=", html);
        // The token is read from the hidden access_token field of the form.
        var token = Validate(Regex.Match(html, "name=\"access_token\" value=\"([^\"]+)\"").Groups[1].Value);
        Assert.Equal(PacsWebFactory.AdminId, token.Subject, ignoreCase: true);
        // The token must name the signed-in user (compared without case) and carry the study id as
        // file_id.
        Assert.Equal(StudyId, token.Payload["file_id"]);
        Assert.Contains("office_frame", await client.GetStringAsync("/Pages/Reporting/Editor/Index.js"));

        var unknown = await client.GetStringAsync($"/Reporting/Editor/Index?Id={StudyId}&WopiAction=nope");
        // An unknown WopiAction leaves no editor address, so the form action starts directly with
        // "&css_variables=".
        Assert.Contains("action=\"&css_variables=", unknown);
    }

    [Fact]
    public async Task word_link_redirects_to_the_desktop_scheme_with_file_address_and_token()
    {
        var response = await (await factory.SignInAsync()).GetAsync($"/Reporting/Editor/Word?Id={StudyId}&WopiAction=edit");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // Location is read without validation because it holds a custom-scheme address and the
        // token joined by '|', not a plain URI.
        var location = response.Headers.NonValidated["Location"].ToString().Split('|');
        Assert.Equal($"melteriaword://http://127.0.0.1:5000/wopi/files/{StudyId}", location[0]);
        Assert.Equal(StudyId, Validate(location[1]).Payload["file_id"]);
    }

    [Fact]
    public async Task versions_modal_lists_versions_without_NoReport()
    {
        // One report with three versions of statuses 0, 1 and 2. The modal must show only two of
        // them. Plain INSERT is used, so the fixed ids must not already exist in the shared
        // fixture.
        factory.Sql("""
            INSERT INTO StudyReports (Id, DicomStudyId, DicomPatientId) VALUES ('7C000000-0000-0000-0000-000000000001', '1.2.3', 'P1');
            INSERT INTO ReportVersions (Id, StudyReportId, VersionNumber, ReportStatus, CreationTime, AuthorName) VALUES
            ('7C000000-0000-0000-0000-000000000011', '7C000000-0000-0000-0000-000000000001', 1, 0, '2025-01-01 09:00:00', 'Dr. Admin'),
            ('7C000000-0000-0000-0000-000000000012', '7C000000-0000-0000-0000-000000000001', 2, 1, '2025-01-02 10:00:00', 'Dr. Admin'),
            ('7C000000-0000-0000-0000-000000000013', '7C000000-0000-0000-0000-000000000001', 3, 2, '2025-01-03 11:00:00', 'Dr. Reader');
            """);
        var client = await factory.SignInAsync();
        // StudyId is not a GUID here. The versions are looked up by the DICOM study and patient
        // ids.
        var html = await client.GetStringAsync("/Reporting/VersionsModal/Index?DicomStudyId=1.2.3&DicomPatientId=P1&StudyId=x");
        Assert.Equal(2, Regex.Matches(html, "<tr><td>").Count);
        // Version 2 has status 1, which is shown as "Draft". Its time is shown to the minute, so
        // the stored seconds are dropped.
        Assert.Contains("<tr><td>2</td><td>Draft</td><td>2025-01-02 10:00</td><td>Dr. Admin</td></tr>", html);

        // A DICOM study id with no report gives a table with no rows.
        var none = await client.GetStringAsync("/Reporting/VersionsModal/Index?DicomStudyId=9.9&DicomPatientId=P1&StudyId=x");
        Assert.DoesNotContain("<tr><td>", none);
    }

    [Fact]
    public async Task templates_modal_renders()
    {
        var html = await (await factory.SignInAsync()).GetStringAsync("/Reporting/Templates/ViewTemplatesModal");
        Assert.Contains("<div class=\"modal fade\"", html);
        Assert.Contains("Templates", html);
    }

    [Fact]
    public async Task tokens_validate_under_Apply_which_keeps_what_was_there_and_refuses_other_keys_and_lapsed_tokens()
    {
        // Options with a 32-character signing key. Issuer, audience and lifetime are left at the
        // type's defaults.
        var options = new WopiSessionTokenOptions { SigningKey = new string('k', 32) };
        var user = new ClaimsIdentity([new(ClaimTypes.NameIdentifier, PacsWebFactory.AdminId), new(ClaimTypes.Name, "admin")], "test");
        var context = new DefaultHttpContext { User = new ClaimsPrincipal(user) };
        // Signs a token for "file-1" as a user who carries only a name identifier and a name
        // claim.
        Task<string> Sign(WopiSessionTokenOptions o) => new WopiSessionTokenProvider(Options.Create(o)).GetAsync(context, "file-1");

        var otherKey = new SymmetricSecurityKey(new byte[32]) { KeyId = "other" };
        // Parameters that already hold a key, an issuer and an audience, to show that Apply adds
        // to them.
        var parameters = new TokenValidationParameters { IssuerSigningKeys = [otherKey], ValidIssuers = ["other"], ValidAudiences = ["other"] };
        WopiSessionTokenValidation.Apply(parameters, options);
        // After Apply there are two keys, and the lists read ["other", options.Issuer] and
        // ["other", options.Audience]. So Apply appends to existing values rather than replacing
        // them.
        Assert.Equal(2, parameters.IssuerSigningKeys.Count());
        Assert.Contains(otherKey, parameters.IssuerSigningKeys);
        Assert.Equal(["other", options.Issuer], parameters.ValidIssuers);
        Assert.Equal(["other", options.Audience], parameters.ValidAudiences);

        var handler = new JwtSecurityTokenHandler();
        handler.ValidateToken(await Sign(options), parameters, out var token);
        // The name claim of the user comes out as the "name" entry of the payload.
        Assert.Equal("admin", ((JwtSecurityToken)token).Payload["name"]);
        Assert.Throws<SecurityTokenInvalidSignatureException>(() =>
            handler.ValidateToken(Sign(new() { SigningKey = new string('x', 32) }).Result, parameters, out _));
        Assert.Throws<SecurityTokenExpiredException>(() =>
            handler.ValidateToken(Sign(new() { SigningKey = options.SigningKey, Lifetime = TimeSpan.FromMinutes(-10) }).Result, parameters, out _));
    }
}
