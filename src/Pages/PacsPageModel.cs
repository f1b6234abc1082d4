using Melteria.Pacs.Localization;
using Volo.Abp.AspNetCore.Mvc.UI.RazorPages;

namespace Melteria.Pacs.Web.Pages;

/* Inherit your PageModel classes from this class.
 */
public abstract class PacsPageModel : AbpPageModel
{
    /// <summary>
    /// Every derived page localizes through PacsResource and maps objects in the PacsWebModule
    /// context.
    /// </summary>
    protected PacsPageModel()
    {
        LocalizationResourceType = typeof(PacsResource);
        ObjectMapperContext = typeof(PacsWebModule);
    }
}
