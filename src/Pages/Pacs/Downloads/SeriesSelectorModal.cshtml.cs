/*
 * Backs a modal for choosing series of one study. GET lists that study's series by DicomStudyId,
 * and POST returns the posted SelectedSeries list as JSON without storing it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melteria.Pacs.Web.Pages.Pacs.Downloads
{
    [Authorize()]
    public class SeriesSelectorModalModel : PacsPageModel
    {
        [BindProperty(SupportsGet = true)]
        public string? DicomStudyId { get; set; }

        [BindProperty]
        public List<string>? SelectedSeries { get; set; }

        private IStudyAppService StudyAppService { get; }
        public SeriesSelectorModalModel(IStudyAppService studyAppService)
        {
            StudyAppService = studyAppService;
        }

        public async Task OnGetAsync()
        {
            // Relies on DicomStudyId having been bound from the GET request.
            Series = await StudyAppService.GetStudySeriesAsync(DicomStudyId!).ConfigureAwait(false);
        }
        public List<GetStudySeriesResponce> Series { get; set; }

        public IActionResult OnPost()
        {
            return new JsonResult(SelectedSeries);
        }
    }
}
