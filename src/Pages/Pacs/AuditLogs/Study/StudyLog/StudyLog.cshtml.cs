/*
 * Shows the audit log of one study; both the Guid Id and the string StudyId are bound from the GET
 * request, and the handler loads nothing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;

namespace Melteria.Pacs.Web.Pages.Pacs.AuditLogs.Study.StudyLog
{
    [Authorize()]
    public class IndexModel : PacsPageModel
    {
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }
        [BindProperty(SupportsGet = true)]
        public string StudyId { get; set; }
        public void OnGet()
        {
        }
    }
}
