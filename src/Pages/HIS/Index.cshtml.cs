/*
 * Lets an outside hospital system open studies in the web viewer through a link. The query string
 * carries credentials plus a patient id or an admission id. The credentials are checked against
 * configured users, and the matching studies are looked up. Each study's instance UID is then
 * fetched from the PACS engine, and the UIDs are joined into one viewer URL to redirect to.
 * Anonymous access is allowed because the handler does its own credential check.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Configuration;
using Volo.Abp.Account.Pages.Account;

namespace Melteria.Pacs.Web.Pages.HIS
{
    [AllowAnonymous]
    public class Index : PacsPageModel
    {
        public Index(IStudyAppService studyAppService, IHttpClientFactory httpClientFactory)
        {
            StudyAppService = studyAppService;
            HttpClientFactory = httpClientFactory;
        }

        [BindProperty(SupportsGet = true)]
        public string PatientId { get; set; }

        [BindProperty(SupportsGet = true)]
        public string AdmissionId { get; set; }

        [BindProperty(SupportsGet = true)]
        public string UserName { get; set; }

        [BindProperty(SupportsGet = true)]
        public string Password { get; set; }

        protected IHttpClientFactory HttpClientFactory { get; }

        protected IStudyAppService StudyAppService { get; }

        public async Task<IActionResult> OnGetAsync()
        {
            // A null result from ConfiguredUser.Find for the bound UserName and Password ends the
            // request with 401 before any study is read.
            if (ConfiguredUser.Find(LazyServiceProvider.LazyGetRequiredService<IConfiguration>(), UserName, Password) == null)
            {
                return Unauthorized();
            }

            // The patient id is checked first, and that branch always returns, so when both ids
            // are given the admission id is ignored.
            if (!string.IsNullOrEmpty(PatientId))
            {
                var list = await StudyAppService.GetListAsync(new GetStudyListQuery { PatinetId = PatientId }).ConfigureAwait(false);
                if (list.TotalCount == 0)
                {
                    return NotFound();
                }

                var viewerBaseUrl = await SettingProvider.GetOrNullAsync("Pacs.PacsWebViewerUrl").ConfigureAwait(false);
                var pacsEngineBaseUrl = await SettingProvider.GetOrNullAsync("Pacs.PacsEngineUrl").ConfigureAwait(false);

                // Example: a viewer setting "v" gives "v/viewer?StudyInstanceUIDs=". Two studies
                // with UIDs 1.2 and 1.3 make the loop append "1.2,1.3,", and the trailing comma is
                // trimmed before the redirect.
                var url = viewerBaseUrl.EnsureEndsWith('/') + "viewer?StudyInstanceUIDs=";

                using (var client = HttpClientFactory.CreateClient())
                {
                    foreach (var item in list.Items)
                    {
                        // Makes one request per study to the engine's studies endpoint, keyed by
                        // DicomStudyId. A single non-success response drops the UIDs gathered so
                        // far and returns 404.
                        var response = await client.GetAsync(pacsEngineBaseUrl.EnsureEndsWith('/') + "studies/" + item.DicomStudyId).ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            return NotFound();
                        }
                        // Only MainDicomTags.StudyInstanceUID is read from the body.
                        var responseBody = await response.Content.ReadFromJsonAsync<StudyDataFromOrthanc>().ConfigureAwait(false);
                        url += responseBody!.MainDicomTags.StudyInstanceUID + ",";
                    }

                    return Redirect(url.TrimEnd(','));
                }
            }

            // Runs only when PatientId was empty; the admission id is matched against the studies'
            // AccessionNumber, and the rest mirrors the patient branch.
            if (!string.IsNullOrEmpty(AdmissionId))
            {
                var list = await StudyAppService.GetListAsync(new GetStudyListQuery { AccessionNumber = AdmissionId }).ConfigureAwait(false);
                if (list.TotalCount == 0)
                {
                    return NotFound();
                }

                var viewerBaseUrl = await SettingProvider.GetOrNullAsync("Pacs.PacsWebViewerUrl").ConfigureAwait(false);
                var pacsEngineBaseUrl = await SettingProvider.GetOrNullAsync("Pacs.PacsEngineUrl").ConfigureAwait(false);

                var url = viewerBaseUrl.EnsureEndsWith('/') + "viewer?StudyInstanceUIDs=";

                using (var client = HttpClientFactory.CreateClient())
                {
                    foreach (var item in list.Items)
                    {
                        var response = await client.GetAsync(pacsEngineBaseUrl.EnsureEndsWith('/') + "studies/" + item.DicomStudyId).ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            return NotFound();
                        }
                        var responseBody = await response.Content.ReadFromJsonAsync<StudyDataFromOrthanc>().ConfigureAwait(false);
                        url += responseBody!.MainDicomTags.StudyInstanceUID + ",";
                    }

                    return Redirect(url.TrimEnd(','));
                }
            }

            // Reached only when both ids are empty and the credentials passed.
            return NotFound();
        }
    }

   

    /// <summary>
    /// Shape of the study JSON from the engine's studies endpoint. ReadFromJsonAsync uses web
    /// defaults, so the property names match the JSON keys case-insensitively.
    /// </summary>
    public class StudyDataFromOrthanc
    {
        public string ID { get; set; }
        public bool IsStable { get; set; }
        public object[] Labels { get; set; }
        public string LastUpdate { get; set; }
        public MainDicomTags MainDicomTags { get; set; }
        public string ModifiedFrom { get; set; }
        public string ParentPatient { get; set; }
        public PatientMainDicomTags PatientMainDicomTags { get; set; }
        public string[] Series { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Study-level DICOM tags from that JSON; StudyInstanceUID is the value the viewer URL is built
    /// from.
    /// </summary>
    public class MainDicomTags
    {
        public string AccessionNumber { get; set; }
        public string InstitutionName { get; set; }
        public string PrivateCreator { get; set; }
        public string ReferringPhysicianName { get; set; }
        public string StudyDate { get; set; }
        public string StudyID { get; set; }
        public string StudyInstanceUID { get; set; }
        public string StudyTime { get; set; }
    }

    /// <summary>
    /// Patient-level DICOM tags from the same response, kept as plain strings.
    /// </summary>
    public class PatientMainDicomTags
    {
        public string PatientBirthDate { get; set; }
        public string PatientID { get; set; }
        public string PatientName { get; set; }
        public string PatientSex { get; set; }
    }
}
