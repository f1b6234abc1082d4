/*
 * Adds two public string properties to one part of a partial Razor page model. The page's view can
 * read them through its model. Both stay null until some code assigns them, since nothing here
 * sets a value.
 */
using Melteria.Pacs.Studies;
using Melteria.Pacs.Web.Pages.Reporting.Editor;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

using Volo.Abp.Users;
using Microsoft.Net.Http.Headers;
using Microsoft.Extensions.Configuration;

namespace Melteria.Pacs.Web.Pages.Reporting.Editor
{
    public partial class IndexModel : PacsPageModel
    {
        public string Urlsrc { get; set; }

        public string AccessToken { get; set; }
    }
}
