// Stand-in for the authorization server's account pages: cookie sign-in of the users
// listed in configuration under "Users" (Id, UserName, Password, Permissions).
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Configuration;
using Volo.Abp.Authorization.Permissions;

namespace Volo.Abp.Account.Pages.Account;

public class ConfiguredUser
{
    public Guid Id { get; set; }
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public List<string> Permissions { get; set; } = new();

    /// <summary>The configured user with this user name and password, or null.</summary>
    public static ConfiguredUser? Find(IConfiguration configuration, string? userName, string? password) =>
        configuration.GetSection("Users").Get<List<ConfiguredUser>>()?.FirstOrDefault(x => x.UserName == userName && x.Password == password);
}

[AllowAnonymous]
public class LoginModel(IConfiguration configuration) : PageModel
{
    [BindProperty]
    public string UserName { get; set; } = "";

    [BindProperty]
    public string Password { get; set; } = "";

    [BindProperty(SupportsGet = true)]
    public string? ReturnUrl { get; set; }

    public string? Error { get; set; }

    public void OnGet()
    {
    }

    public async Task<IActionResult> OnPostAsync()
    {
        var user = ConfiguredUser.Find(configuration, UserName, Password);
        if (user == null)
        {
            Error = "Invalid user name or password.";
            return Page();
        }

        var claims = new List<Claim> { new(ClaimTypes.NameIdentifier, user.Id.ToString()), new(ClaimTypes.Name, user.UserName) };
        claims.AddRange(user.Permissions.Select(x => new Claim(PermissionRequirement.ClaimType, x)));
        await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme,
            new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme))).ConfigureAwait(false);
        return LocalRedirect(Url.IsLocalUrl(ReturnUrl) ? ReturnUrl! : "/");
    }
}
