using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Melteria.Pacs.AutoAssignPerformingPhysician;
using Melteria.Pacs.Branches;
using Melteria.Pacs.Modalities;
using Melteria.Pacs.Localization;
using Melteria.Pacs.Permissions;
using Melteria.Pacs.Queue;
using Melteria.Pacs.Visit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Melteria.Pacs.Templates;
using Melteria.Pacs.ModalityOracledaras;
using Melteria.Pacs.TrialParticipants;
using Melteria.Masterdata.UserConsents;
using Melteria.Masterdata.AttachmentActivityByUsers;
using Melteria.Pacs.VisitImagingInfo;
using Melteria.Pacs.QueuePriority;
using Melteria.Pacs.PerseonelSchedule;
using Melteria.Pacs.DoctorSchedule;
using Melteria.Pacs.PhysicianSetup;
using Melteria.Pacs.DoctorApppointment;
using Melteria.Pacs.DoctorsCalender;
using Melteria.Pacs.WorkStations;
using Melteria.Pacs.PatientModules;
using Volo.Abp.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Form;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;
using Melteria.Pacs.DashboardConfigs;
using Melteria.Pacs.DashboardModalityConfigs;
using Melteria.Pacs.VisitPositionDropdowns;
using Melteria.Pacs.PersonnelSchedule;
using Melteria.Pacs.PhysicianPreferences;
using Melteria.Pacs.CustomerBankAccountDetails;
using Melteria.Pacs.FooterTextStatus;
using Melteria.Pacs.VoiceText;

namespace Melteria.Pacs.Web.Pages.AutoAssignPerformingPhysician
{
    public class IndexModel : AbpPageModel
    {
        private readonly IBranchesAppService _branchesAppService;
        private readonly IModalitiesAppService _modalitiesAppService;
        private readonly IAutoAssignPerformingPhysicianAppService _autoAssignPerformingPhysicianAppService;

        public IndexModel(
            IBranchesAppService branchesAppService,
            IModalitiesAppService modalitiesAppService,
            IAutoAssignPerformingPhysicianAppService autoAssignPerformingPhysicianAppService)
        {
            _branchesAppService = branchesAppService;
            _modalitiesAppService = modalitiesAppService;
            _autoAssignPerformingPhysicianAppService = autoAssignPerformingPhysicianAppService;
        }

        public List<SelectTwoDto<Guid>> Branches { get; set; }
        public List<SelectTwoDto<Guid>> Modalities { get; set; }
        public List<SelectTwoDto<Guid>> Physicians { get; set; }

        public async Task OnGetAsync()
        {
            Branches = await _branchesAppService.GetBranchesSelectTwoAsync();
            Modalities = await _modalitiesAppService.GetModalitiesSelectTwoAsync();
        }
    }
}
