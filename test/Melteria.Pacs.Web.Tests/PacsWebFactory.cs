using System.Net;
using System.Text.RegularExpressions;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Melteria.Pacs.Web.Tests;

/// <summary>The program on a temporary SQLite file, with the users and branches of its appsettings.json.</summary>
public class PacsWebFactory : WebApplicationFactory<Program>
{
    public const string Branch1 = "3F2504E0-4F89-11D3-9A0C-0305E82C3301";
    public const string Branch2 = "3F2504E0-4F89-11D3-9A0C-0305E82C3302";
    public const string AdminId = "6D2A1A6E-7C2B-4B8E-9F10-000000000001";
    public const string ReaderId = "6D2A1A6E-7C2B-4B8E-9F10-000000000002";

    public string DataFolder { get; } = Directory.CreateTempSubdirectory("pacs-test").FullName;

    /// <summary>Settings this test class sets on top of appsettings.json.</summary>
    public Dictionary<string, string?> Settings { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:Default", $"Data Source={Path.Combine(DataFolder, "pacs.db")}");
        foreach (var setting in Settings)
        {
            builder.UseSetting(setting.Key, setting.Value);
        }
    }

    public HttpClient Client() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>A client signed in through the login page.</summary>
    public async Task<HttpClient> SignInAsync(string userName = "admin", string password = "admin123")
    {
        var client = Client();
        var response = await client.PostAsync("/Account/Login", await FormAsync(client, "/Account/Login",
            ("UserName", userName), ("Password", password)));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return client;
    }

    /// <summary>Form fields with the antiforgery token read from the page at url.</summary>
    public static async Task<FormUrlEncodedContent> FormAsync(HttpClient client, string url, params (string, string)[] fields)
    {
        var html = await client.GetStringAsync(url);
        var token = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        return new FormUrlEncodedContent(fields.Select(x => new KeyValuePair<string, string>(x.Item1, x.Item2))
            .Append(new("__RequestVerificationToken", token)));
    }

    /// <summary>Runs SQL on the program's database, as the README's example does.</summary>
    public void Sql(string sql)
    {
        using var scope = Services.CreateScope();
        scope.ServiceProvider.GetRequiredService<PacsDbContext>().Database.ExecuteSqlRaw(sql);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        if (Directory.Exists(DataFolder))
        {
            Directory.Delete(DataFolder, true);
        }
    }
}
