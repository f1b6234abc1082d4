/*
 * Opens the patient contact form for sending a study to the patient. GET loads the study and seeds
 * the form with its stored email and mobile. It turns the report option on, and turns the DICOM
 * option on only when the user holds the permission to send DICOM and reports.
 * PatientInfoViewModel carries the form fields and their validation rules.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Melteria.Pacs.Pacs.Study;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Authorization;
using Volo.Abp.Validation;

namespace Melteria.Pacs.Web.Pages.PatientPortal.SendToPatient.PatientInfoModal;

[Authorize]
public class IndexModel(IStudyAppService studyAppService) : PacsPageModel
{
    [BindProperty(SupportsGet = true)]
    public Guid StudyId { get; set; }
    
    [BindProperty]
    public StudyDto Study { get; set; }

    [BindProperty]
    public PatientInfoViewModel PatientInfo { get; set; }

    private readonly IStudyAppService StudyAppService = studyAppService;

    public async Task OnGetAsync()
    {
        var result = await StudyAppService.GetAsync(StudyId).ConfigureAwait(false);

        if (result.IsFailed)
        {
            // A failed lookup becomes a not-found error carrying the first error's message.
            throw new Volo.Abp.Domain.Entities.EntityNotFoundException(result.Errors.First().Message);
        }

        Study = result.Value;

        var patientInfoModel = new PatientInfoViewModel
        {
            PatientEmail = result.Value.PatientEmail,
            PatientMobile = result.Value.PatientMobile,
            Report = true
        };

        patientInfoModel.Dicom = await AuthorizationService
            .IsGrantedAsync("Pacs.study.PatientPortal.CanSendDicomAndReports")
            .ConfigureAwait(false);
        patientInfoModel.OverrideDicomEligibility = false;

        PatientInfo = patientInfoModel;
    }
}

public class PatientInfoViewModel
{
    /// <summary>
    /// Accepts exactly 11 digits starting with 010, 011, 012 or 015, for example 01012345678. A
    /// null value passes, because the regular expression attribute does not check null values.
    /// </summary>
    [RegularExpression(@"^(010|011|012|015)[0-9]{8}$", ErrorMessage = "Invalid mobile number format.")]
	public string? PatientMobile { get; set; }

	[EmailAddress]
    [DynamicStringLength(typeof(PacsConsts), nameof(PacsConsts.MaxEmailLength), ErrorMessage = "Invalid email format.")]
    public string? PatientEmail { get; set; }

	public bool UpdateOldData { get; set; }

	public bool Report { get; set; }

	public bool Dicom { get; set; }

	public bool OverrideDicomEligibility { get; set; }
}
