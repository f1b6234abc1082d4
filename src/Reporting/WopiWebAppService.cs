/*
 * Fetches the WOPI client's discovery XML and picks the docx action with the requested name. It
 * then builds the URL that opens the report, pointing the client back at this host's file endpoint
 * through WOPISrc.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Settings;

namespace Melteria.Pacs.Reporting;

/// <summary>The report's address in the WOPI client, read from the client's discovery.</summary>
public class WopiWebAppService(IHttpClientFactory httpClientFactory, ISettingProvider settingProvider) : IWopiWebAppService, ITransientDependency
{
    public async Task<WopiWebFileDto?> GetReportAsync(WopiWebGetFileDto input)
    {
        var clientUrl = await settingProvider.GetOrNullAsync(Configs.WopiClientUrl).ConfigureAwait(false);
        var hostUrl = await settingProvider.GetOrNullAsync(Configs.WopiHostUrl).ConfigureAwait(false);
        using var client = httpClientFactory.CreateClient();
        // Discovery is fetched again on every call. A non-success status throws from
        // GetStringAsync, and malformed XML throws from Parse.
        var discovery = XDocument.Parse(await client.GetStringAsync(clientUrl.EnsureEndsWith('/') + "hosting/discovery").ConfigureAwait(false));
        var action = discovery.Descendants("action")
            .FirstOrDefault(x => (string?)x.Attribute("name") == input.WopiAction && (string?)x.Attribute("ext") == "docx");
        if (action == null)
        {
            return null;
        }

        // Placeholders such as <ui=UI_LLCC&> are optional parameters of the client; none is sent.
        var urlsrc = Regex.Replace((string)action.Attribute("urlsrc")!, "<[^>]*>", string.Empty);
        // If urlsrc has no query yet, the separator is ?. If it ends in ? or &, nothing is added;
        // otherwise it is &. For example, edit.aspx?a=1 becomes edit.aspx?a=1&WOPISrc=...
        var separator = !urlsrc.Contains('?') ? "?" : urlsrc.EndsWith('?') || urlsrc.EndsWith('&') ? string.Empty : "&";
        var fileUrl = hostUrl.EnsureEndsWith('/') + "wopi/files/" + input.Id;
        // The icon comes from the action's parent app element. An absent attribute gives null, and
        // a relative value throws in the Uri constructor.
        var favicon = (string?)action.Parent?.Attribute("favIconUrl");
        return new WopiWebFileDto
        {
            Urlsrc = urlsrc + separator + "WOPISrc=" + Uri.EscapeDataString(fileUrl),
            Favicon = favicon == null ? null : new Uri(favicon)
        };
    }
}
