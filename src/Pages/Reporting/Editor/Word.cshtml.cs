using Melteria.Pacs.Web.Pages.Reporting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Threading.Tasks;
using Microsoft.Net.Http.Headers;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;


namespace Melteria.Pacs.Web.Pages.Reporting.Editor
{
    public partial class WordModel : PacsPageModel
    {
    }
}
