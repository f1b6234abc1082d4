/*
 * Carries four per-user yes/no preferences, each false unless set.
 */
namespace Melteria.Pacs.Settings;

public class UserPreferencesDto
{
    public bool AllowStudyColoredMode { get; set; }
    public bool UseLocalPacs { get; set; }
    public bool ReplaceTemplate { get; set; }
    public bool StopNotifications { get; set; }
}
