/*
 * Loads everything the study edit form needs on GET: the study by Id, up to 1000 branches, the
 * modality names, and three enum-based choice maps for status, priority and laterality. Only a GET
 * handler is defined, so this model just fills these properties for the view.
 */
using Melteria.Pacs.Studies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies.Edit
{
    [Authorize]
    public class IndexModel : PacsPageModel
    {
        private IStudyAppService StudyAppService { get; }
        private IBranchAppService BranchAppService { get; }

        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }

        /// <summary>
        /// Bound on GET too, but OnGetAsync always overwrites it with the stored study.
        /// </summary>
        [BindProperty(SupportsGet = true)]
        public StudyDto Study { get; set; }

        public IReadOnlyList<BranchDto> BranchList { get; set; }

        public IReadOnlyList<string> ModalityList { get; set; }

        public Dictionary<int, string> StatusList { get; set; }

        public Dictionary<int, string> PriorityList { get; set; }
        public Dictionary<int, string> LateralityList { get; set; }

        public IndexModel(IStudyAppService studyAppService, IBranchAppService branchAppService)
        {
            StudyAppService = studyAppService;
            BranchAppService = branchAppService;
        }

        public async Task OnGetAsync()
        {
            var result = await StudyAppService.GetAsync(Id).ConfigureAwait(false);
            Study = result.Value!;

            var branchList = await BranchAppService.GetListAsync(new GetBranchesListQuery { MaxResultCount = 1000 }).ConfigureAwait(false);
            BranchList = branchList.Items;

            ModalityList = await StudyAppService.GetModalityListAsync().ConfigureAwait(false);

            // Each map keys an enum's numeric value to its member name; for example, a member X
            // with value 2 gives the entry 2 → "X". Two members sharing one value would make
            // ToDictionary throw.
            StatusList = Enum.GetValues(typeof(StudyStatus))
                            .Cast<StudyStatus>()
                            .ToDictionary(t => (int)t, t => t.ToString());

            PriorityList = Enum.GetValues(typeof(PriorityStatus))
                            .Cast<PriorityStatus>()
                            .ToDictionary(t => (int)t, t => t.ToString());

            LateralityList = Enum.GetValues(typeof(LateralityEnum))
                            .Cast<LateralityEnum>()
                            .ToDictionary(t => (int)t, t => t.ToString());
        }
    }
}
