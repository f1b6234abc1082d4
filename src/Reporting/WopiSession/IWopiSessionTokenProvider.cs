/*
 * Declares how a WOPI session token is obtained for a file during an HTTP request.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

namespace Melteria.Pacs.Web.Reporting.WopiSession
{
    public interface IWopiSessionTokenProvider
    {
        Task<string> GetAsync(HttpContext httpContext, string fileId);
    }
}
