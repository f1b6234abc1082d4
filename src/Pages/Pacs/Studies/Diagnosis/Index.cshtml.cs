/*
 * Lets a user link diagnoses to a study. GET builds a select list of every diagnosis, marking
 * those already linked, and POST sends the chosen ids to the study service in one command.
 * ViewStudyDiagnosisModel is a read-only page that only lists a study's linked diagnoses.
 */
using Melteria.Pacs.Studies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies.Diagnosis
{
    [Authorize]
    public class IndexModel : PacsPageModel
    {
        [BindProperty(SupportsGet = true)]
        public Guid StudyId { get; set; }

        public List<SelectListItem> Diagnoses { get; set; } = new();

        /// <summary>
        /// Prefilled on GET with the study's current diagnosis ids; on POST it holds whatever ids
        /// the form submits.
        /// </summary>
        [BindProperty]
        public List<Guid> DiagnosisIds { get; set; } = new();

        private IDiagnosisAppService DiagnosisAppService { get; }
        private IStudyAppService StudyAppService { get; }

        public IndexModel(IDiagnosisAppService diagnosisAppService, IStudyAppService studyAppService)
        {
            DiagnosisAppService = diagnosisAppService;
            StudyAppService = studyAppService;
        }

        /// <summary>
        /// Example: if links exist to A and C and the list holds A, B and C, then A and C are
        /// marked selected and DiagnosisIds becomes [A, C]. Only the first 1000 diagnoses are
        /// requested, so a linked one beyond that page is missing from the list even though its id
        /// is in DiagnosisIds.
        /// </summary>
        public async Task OnGetAsync()
        {
            // بارگذاری Diagnosisهایی که برای این Study ذخیره شده‌اند
            var studyDiagnoses = (await StudyAppService.GetStudyDiagnosisAsync(StudyId).ConfigureAwait(false)).Items;

            // بارگذاری همه Diagnosisها
            var allDiagnoses = await DiagnosisAppService.GetListAsync(new GetDiagnosisListQuery { MaxResultCount = 1000 }).ConfigureAwait(false);

            // نمایش همه Diagnosisها و selected شده‌ها
            Diagnoses = allDiagnoses.Items
                .Select(d => new SelectListItem
                {
                    Text = d.Title,
                    Value = d.Id.ToString(),
                    Selected = studyDiagnoses.Any(x => x.DiagnosisId == d.Id)
                })
                .ToList();

            // مقداردهی اولیه BindProperty
            DiagnosisIds = studyDiagnoses.Select(x => x.DiagnosisId).ToList();
        }

        /// <summary>
        /// Returns no action result, so on success the page renders again without Diagnoses being
        /// reloaded; a failed result throws BusinessException with the first error message.
        /// </summary>
        public async Task OnPostAsync()
        {
            // فرم submit می‌کند DiagnosisIds را
            var result = await StudyAppService.AddDiagnosisAsync(new AddStudyDiagnosisCommand(StudyId, DiagnosisIds)).ConfigureAwait(false);
            if (!result.IsSuccess)
            {
                throw new BusinessException(message: result.Errors.First().Message);
            }
        }
    }
    [Authorize]
    public class ViewStudyDiagnosisModel : PacsPageModel
    {
        [BindProperty(SupportsGet = true)]
        public Guid StudyId { get; set; }

        /// <summary>
        /// Starts as an empty collection, so the view gets an empty list rather than null.
        /// </summary>
        public IReadOnlyList<StudyDiagnosisDto> Diagnoses { get; set; } = [];

        public async Task OnGetAsync()
        {
            Diagnoses = (await LazyServiceProvider.LazyGetRequiredService<IStudyAppService>().GetStudyDiagnosisAsync(StudyId).ConfigureAwait(false)).Items;
        }
    }

}
