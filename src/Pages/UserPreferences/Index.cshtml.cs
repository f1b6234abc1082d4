/*
 * Fills the user preferences form on GET from four PACS boolean settings, read through the setting
 * provider for the current context. Each value is parsed separately, so one bad value affects only
 * its own flag.
 */
using Microsoft.AspNetCore.Authorization;
using Melteria.Pacs.Settings;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Volo.Abp.Settings;

namespace Melteria.Pacs.Web.Pages.UserPreferences
{
    [Authorize]
    public class IndexModel : PacsPageModel
    {
        [BindProperty]
        public UserPreferencesDto Preferences { get; set; } = new UserPreferencesDto();

        private readonly ISettingProvider SettingProvider;

        public IndexModel(ISettingProvider settingProvider)
        {
            SettingProvider = settingProvider;
        }

        public async Task OnGetAsync()
        {
            string allowStudyColoredMode = await SettingProvider.GetOrNullAsync("Pacs.AllowStudyColoredMode").ConfigureAwait(false);
            // TryParse yields false when the setting is null or not a boolean word; for example,
            // null or "yes" gives false, while "True" or "true" gives true. The discard ignores
            // whether parsing succeeded.
            _ = bool.TryParse(allowStudyColoredMode, out bool allowColoredMode);
            Preferences.AllowStudyColoredMode = allowColoredMode;

            string useLocalPacs = await SettingProvider.GetOrNullAsync("Pacs.UseLocalPacs").ConfigureAwait(false);
            _ = bool.TryParse(useLocalPacs, out bool useLocalPacsSetting);
            Preferences.UseLocalPacs = useLocalPacsSetting;

            var replaceTemplate = await SettingProvider.GetOrNullAsync("Pacs.ReplaceTemplate").ConfigureAwait(false);
            _ = bool.TryParse(replaceTemplate, out bool replaceTemplateSetting);
            Preferences.ReplaceTemplate = replaceTemplateSetting;

            var stopNotificationsStr = await SettingProvider.GetOrNullAsync("Pacs.StopNotifications").ConfigureAwait(false);
            _ = bool.TryParse(stopNotificationsStr, out bool stopNotifications);
            Preferences.StopNotifications = stopNotifications;
        }
    }
}
