using Melteria.Pacs.ClinicAffiliations;
using Melteria.Pacs.Highlighting;
using Melteria.Pacs.ReferredInTypeGroup;
using Melteria.Pacs.Report;
using Melteria.Pacs.ReportVersions;
using Melteria.Pacs.ReportTerm;
using Melteria.Pacs.ReportTermTriggers;
using Melteria.Pacs.Studies;
using Melteria.Pacs.Studyies;
using Melteria.Pacs.StudyFiles;
using Melteria.Pacs.StudyNotes;
using Melteria.Pacs.StudyVisit;
using Melteria.Pacs.Web.Pages.Reporting.Editor;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Melteria.Pacs.Models;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

using Volo.Abp.Users;
using Melteria.Shared.Models;
using Microsoft.Net.Http.Headers;
using Microsoft.Extensions.Configuration;

namespace Melteria.Pacs.Web.Pages.Reporting.Editor
{
    public class IndexModel : AbpPageModel
    {
        /// <summary>
        /// Form action for the editor frame. The view appends "&amp;css_variables=..." straight
        /// after it, so this must already hold a query string.
        /// </summary>
        public string Urlsrc { get; set; }

        /// <summary>
        /// Sent as the hidden access_token field, so it goes in the POST body to the frame, not in
        /// the URL.
        /// </summary>
        public string AccessToken { get; set; }

        public IndexModel()
        {
        }

        public async Task OnGetAsync(IndexModelParams indexModelParams)
        {

        }
    }
}
