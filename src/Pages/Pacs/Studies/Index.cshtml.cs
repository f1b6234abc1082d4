using System;
using System.Collections.Generic;
using Melteria.Masterdata;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Melteria.Pacs.BranchPermissions;
using Melteria.Web.AspNetCore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using System.Net.Http;
using System.Threading.Tasks;
using Melteria.Pacs.LocalStorage;
using Volo.Abp;
using WopiHost.Discovery;
using Microsoft.AspNetCore.DataProtection;
using System.Text.Json;
using static Melteria.Masterdata.AppConsts;
using static Volo.Abp.UI.Navigation.DefaultMenuNames.Application;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies
{
    public partial class IndexModel : PacsPageModel
    {
        public async Task OnGetAsync()
        {
            HttpContext.Session.Remove("UserBranchRoles");
            await SetSearchCriteriaLists();
            EnforceBranchSwitch = await SettingProvider.GetAsync(Configs.EnforceBranchSwitch, true);
            DefaultBranch = await StudyAppService.GetUserDefaultBranch();
        }
    }
}
