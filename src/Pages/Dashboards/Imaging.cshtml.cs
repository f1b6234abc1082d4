/*
 * Loads the branch choices for the imaging dashboard and turns each one into a drop-down option
 * whose value is the branch id as text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Pages.Dashboards
{
    [Authorize()]
    public class ImagingModel : PacsPageModel
    {
        public List<SelectListItem> BranchList { get; set; } = new();

        public IBranchAppService BranchAppService => LazyServiceProvider.LazyGetRequiredService<IBranchAppService>();
        public async Task OnGetAsync()
        {
            var result = await BranchAppService.GetBranchesSelectTwoListAsync().ConfigureAwait(false);

            // On a failed or null service result, BranchList keeps the empty list from its
            // initializer, so the page still renders, with no options.
            if (result.IsSuccess && result.Value != null)
            {
                this.BranchList = result.Value.Select(x => new SelectListItem()
                {
                    Text = x.Text,
                    Value = x.Id.ToString()
                }).ToList();
            }
        }
    }
}
