/*
 * Serves the studies index page: the page GET clears one session entry, fills the search criteria
 * lists and reads the branch settings for rendering, while a separate JSON handler returns the
 * study list for a filter.
 */
using System;
using System.Collections.Generic;
using Melteria.Masterdata;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using System.Net.Http;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Settings;
using Microsoft.AspNetCore.DataProtection;
using System.Text.Json;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies
{
    public partial class IndexModel : PacsPageModel
    {
        public async Task OnGetAsync()
        {
            // Drops any value an earlier request stored under this session key before the page is
            // rebuilt.
            HttpContext.Session.Remove("UserBranchRoles");
            await SetSearchCriteriaLists();
            // Falls back to true when the setting has no value.
            EnforceBranchSwitch = await SettingProvider.GetAsync(Configs.EnforceBranchSwitch, true);
            DefaultBranch = await StudyAppService.GetUserDefaultBranch();
        }

        public async Task<JsonResult> OnGetListAsync(StudyListFilter filter)
        {
            // Converts the bound filter into the service's query shape and returns the service
            // result serialized as JSON.
            return new JsonResult(await StudyAppService.GetListAsync(filter.ToQuery()).ConfigureAwait(false));
        }
    }
}
