/*
 * Prepares the in-browser report editor page. It obtains a WOPI session access token for the
 * current request and document Id, then asks the WOPI service for the editor source address and
 * favicon for that document and action.
 */
using Microsoft.AspNetCore.Authorization;
using Melteria.Pacs.Reporting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Melteria.Pacs.Web.Reporting.WopiSession;

namespace Melteria.Pacs.Web.Pages.Reporting.Editor;

[Authorize]
public partial class IndexModel(
    IHttpContextAccessor httpContextAccessor,
    IWopiWebAppService wopiWebAppService,
    IWopiSessionTokenProvider wopiSessionTokenProvider) : PacsPageModel
{
    private readonly IHttpContextAccessor HttpContextAccessor = httpContextAccessor;
    private readonly IWopiWebAppService WopiWebAppService = wopiWebAppService;
    private readonly IWopiSessionTokenProvider WopiSessionTokenProvider = wopiSessionTokenProvider;

    [BindProperty(SupportsGet = true)]
    public string Id { get; set; }

    [BindProperty(SupportsGet = true)]
    public string WopiAction { get; set; }

    public Uri Favicon { get; set; }

    public double AccessTokenTTL { get; set; }

    public async Task OnGetAsync()
    {
        AccessToken = await WopiSessionTokenProvider.GetAsync(HttpContextAccessor.HttpContext, Id).ConfigureAwait(false);
        // The TTL is a fixed value handed to the page, not one derived from the token.
        AccessTokenTTL = 30;

        var result = await WopiWebAppService.GetReportAsync(new WopiWebGetFileDto(Id, WopiAction)).ConfigureAwait(false);

        // When no report info comes back, Urlsrc and Favicon keep their defaults.
        if (result != null)
        {
            Urlsrc = result.Urlsrc;
            Favicon = result.Favicon;
        }
    }
}
