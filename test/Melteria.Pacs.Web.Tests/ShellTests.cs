/*
 * Tests for the application shell. Anonymous requests are sent to sign-in, and wrong passwords are
 * refused. A user without the permission is sent to the access-denied page. Menus and layout
 * follow the signed-in user's permissions and the engine address setting. The admin and the reader
 * accounts are the users configured in the factory's settings. Redirects are not followed by these
 * clients, so each test checks the redirect status and the Location header itself.
 */
using System.Net;

namespace Melteria.Pacs.Web.Tests;

public class ShellTests(PacsWebFactory factory) : IClassFixture<PacsWebFactory>
{
    [Fact]
    public async Task pages_send_to_sign_in_and_the_users_of_the_settings_sign_in()
    {
        // An anonymous client must be redirected to the login page with the requested path
        // URL-encoded as ReturnUrl.
        var response = await factory.Client().GetAsync("/Pacs/Studies");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.StartsWith("http://localhost/Account/Login?ReturnUrl=%2FPacs%2FStudies", response.Headers.Location!.ToString());

        var client = factory.Client();
        // FormAsync loads the login page for its antiforgery token and adds the fields. A wrong
        // password must re-show the page with the error text.
        var wrong = await client.PostAsync("/Account/Login", await PacsWebFactory.FormAsync(client, "/Account/Login", ("UserName", "admin"), ("Password", "nope")));
        Assert.Contains("Invalid user name or password.", await wrong.Content.ReadAsStringAsync());
        var reader = await factory.SignInAsync("reader", "reader123");
        // The reader has no audit-log permission, so it is redirected to AccessDenied instead of
        // seeing the page.
        var denied = await reader.GetAsync("/Pacs/AuditLogs/Study/Index");
        Assert.StartsWith("http://localhost/Account/AccessDenied", denied.Headers.Location!.ToString());
        // The denied page is fetched by following the Location value by hand.
        Assert.Contains("You are not allowed to open this page.", await reader.GetStringAsync(denied.Headers.Location));
    }

    [Fact]
    public async Task menus_follow_permissions_and_sign_in()
    {
        // The admin menu must hold the studies, diagnoses and audit-log links. It must also hold
        // the engine UI at its configured address, the user templates link, and the
        // account-management link with the app's address as returnUrl.
        var admin = await (await factory.SignInAsync()).GetStringAsync("/Account/Manage");
        Assert.Contains("href=\"/Pacs/Studies\"", admin);
        Assert.Contains("href=\"/Diagnoses/Index\"", admin);
        Assert.Contains("href=\"/Pacs/AuditLogs/Study\"", admin);
        Assert.Contains("href=\"http://127.0.0.1:8042/ui/app/\"", admin);
        Assert.Contains("href=\"/Pacs/UserTemplates\"", admin);
        Assert.Contains("href=\"http://127.0.0.1:5000/Account/Manage?returnUrl=http://localhost\"", admin);
        Assert.Contains("> Studies</a>", admin);

        // The reader sees the studies and preferences links, but none of diagnoses,
        // administration, user templates or dashboards.
        var reader = await (await factory.SignInAsync("reader", "reader123")).GetStringAsync("/Account/Manage");
        Assert.Contains("href=\"/Pacs/Studies\"", reader);
        Assert.DoesNotContain("/Diagnoses/Index", reader);
        Assert.DoesNotContain("Administration", reader);
        Assert.DoesNotContain("/Pacs/UserTemplates", reader);
        Assert.DoesNotContain("/Dashboards/Index", reader);
        Assert.Contains("href=\"/UserPreferences/Index\"", reader);
    }

    [Fact]
    public async Task engine_link_only_while_the_engine_address_is_set()
    {
        // A separate factory is used so the engine setting can be changed without touching the
        // shared fixture. The using statement disposes it at the end of the test.
        using var noEngine = new PacsWebFactory();
        // A whitespace-only address counts as unset. The engine link must disappear while the
        // diagnoses link stays.
        noEngine.Settings["Settings:Pacs.PacsEngineUrl"] = " ";
        var html = await (await noEngine.SignInAsync()).GetStringAsync("/Account/Manage");
        Assert.Contains("href=\"/Diagnoses/Index\"", html);
        Assert.DoesNotContain("/ui/app/", html);
    }

    [Fact]
    public async Task layout_carries_theme_script_download_panel_icon_bell_and_permissions()
    {
        var html = await (await factory.SignInAsync("reader", "reader123")).GetStringAsync("/Account/Manage");
        Assert.Contains("'templateCustomizer-' + el.getAttribute('data-template') + '--Style'", html);
        Assert.Contains("id=\"downloadStatus\"", html);
        Assert.Contains("id=\"downloadStatusBtn\"", html);
        Assert.Contains("id=\"bellNotificationsDropdown\"", html);
        Assert.Contains("<script src=\"/Pages/Shared/Components/ToolbarItems/Default.js\"></script>", html);
        // The policies granted to the reader are written into the page as exactly these two
        // entries, in this order.
        Assert.Contains("abp.auth.grantedPolicies = {\"Pacs.study.WebViewer\":true,\"Pacs.study.ViewStudyNotes\":true}", html);
        // The toolbar script is fetched with an anonymous client, and it must handle the
        // download-status button.
        var script = await factory.Client().GetStringAsync("/Pages/Shared/Components/ToolbarItems/Default.js");
        Assert.Contains("#downloadStatusBtn", script);
        // Requesting a Razor page's .cshtml path directly must give 404 instead of the page
        // source.
        Assert.Equal(HttpStatusCode.NotFound, (await factory.Client().GetAsync("/Pages/Pacs/Index.cshtml")).StatusCode);
    }

    [Fact]
    public async Task pacs_root_redirects_to_the_studies_list()
    {
        var response = await (await factory.SignInAsync()).GetAsync("/Pacs");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // /Pacs redirects to the studies list with a relative Location.
        Assert.Equal("/Pacs/Studies", response.Headers.Location!.ToString());
    }
}
