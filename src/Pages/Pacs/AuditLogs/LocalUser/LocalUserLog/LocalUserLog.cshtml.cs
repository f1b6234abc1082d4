/*
 * Shows one local user's audit log; LocalUserId is bound from the GET request, and the handler
 * fetches nothing itself.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using System;
using System.Runtime.Loader;

namespace Melteria.Pacs.Web.Pages.Pacs.AuditLogs.LocalUser.LocalUserLog
{
    [Authorize()]
    public class IndexModel : PacsPageModel
    {
        [BindProperty(SupportsGet = true)]
        public Guid LocalUserId { get; set; }

        public void OnGet()
        {
          
        }
    }
}
