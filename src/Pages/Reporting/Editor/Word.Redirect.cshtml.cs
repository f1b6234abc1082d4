/*
 * Hands a report off to a handler for the melteriaword scheme. It gets a WOPI session token, looks
 * up the editor address for the document and extracts that address's WOPISrc parameter. It then
 * redirects to a melteriaword URI carrying that source and the token.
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
public partial class WordModel(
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

    public async Task<IActionResult> OnGetAsync()
    {
        var accessToken = await WopiSessionTokenProvider.GetAsync(HttpContextAccessor.HttpContext, Id).ConfigureAwait(false);

        var result = await WopiWebAppService.GetReportAsync(new WopiWebGetFileDto(Id, WopiAction)).ConfigureAwait(false);

        var editorUri = new Uri(result.Urlsrc);

        var query = System.Web.HttpUtility.ParseQueryString(editorUri.Query);

        var wopiSrc = query.Get("WOPISrc");

        if (wopiSrc != null)
        {
            // ParseQueryString already decodes values, so this is a second decoding pass: a raw
            // "a%252Fb" becomes "a%2Fb" and then "a/b".
            var wopiSource = System.Web.HttpUtility.UrlDecode(wopiSrc);

            // The pipe separates the source from the token in the custom-scheme target.
            return Redirect("melteriaword://" + wopiSource + "|" + accessToken);
        }
        else
        {
            // Without a WOPISrc parameter there is nothing to hand off, so the request gets a 404.
            return NotFound();
        }

    }
}
